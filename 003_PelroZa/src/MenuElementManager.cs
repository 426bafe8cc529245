/*
 * Keeps a list of menu elements. SelectActive unmarks all of them and then marks the given index.
 * A negative or out-of-range index leaves none marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class MenuElementManager
    {
        List<MenuElement> MenuGroup = new List<MenuElement>();
        public MenuElementManager()
        {
        }

        private void SelectActive(int active)
        {   
            //Makes sure only one element is ever selected
            foreach (MenuElement ele in MenuGroup)
                ele.IsMarked = false;

            if (active >= 0 && active < MenuGroup.Count)
                MenuGroup[active].IsMarked = true;
        }
    }
}
