/*
 * A menu entry with a highlighted and a plain sprite at the same position. Draw shows one or the
 * other depending on IsMarked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class MenuElement
    {
        Sprite Marked;
        Sprite UnMarked;

        public bool IsMarked;

        Vector2 Position;
        public MenuElement(string marked, string unmarked, Vector2 position)
        {
            this.Position = position;
            Marked = new Sprite(marked, Position);
            UnMarked = new Sprite(unmarked, Position);

        }

        public void Draw()
        {
            if (IsMarked)
                Marked.Draw();
            else
                UnMarked.Draw();
        }
    }
}
