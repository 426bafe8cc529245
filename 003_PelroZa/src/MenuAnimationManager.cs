/*
 * Loads a set of menu animations from an XML file and drives them as one group. Play, Reset,
 * JumpToLast and TransitionToLastFromCurrent are passed on to every animation. Update updates each
 * one and recomputes whether all of them are done and all are paused. IsDone and IsPaused reflect
 * the last Update, except that JumpToLast sets IsDone at once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace PelroZa
{
    class MenuAnimationManager
    {
        List<MenuAnimation> Animations;
        string SourceFile;

        private bool AllDone;
        public bool IsDone
        {
            get { return AllDone; }
        }

        private bool AllPaused;
        public bool IsPaused
        {
            get { return AllPaused; }
        }

        /// <summary>
        /// path is a path without the extension, and ".xml" is added here. Each Animation element
        /// under root becomes one MenuAnimation. A missing root node throws.
        /// </summary>
        public MenuAnimationManager(string path)
        {
            Animations = new List<MenuAnimation>();

            SourceFile = path;

            XmlDocument document = new XmlDocument();
            // With no resolver, the document's external references such as DTDs are not fetched
            // during Load.
            document.XmlResolver = null;
            document.Load(SourceFile + ".xml");

            XmlNode rootNode = document.SelectSingleNode("root");
            foreach (XmlElement ele in rootNode.SelectNodes("Animation"))
            {
                Animations.Add(new MenuAnimation(ele));
            }
        }

        public void Update()
        {
            // Both flags start true and any unfinished or running animation clears them. An empty
            // list therefore reports done and paused.
            AllDone = true;
            AllPaused = true;
            foreach (MenuAnimation anim in Animations)
            {
                anim.Update();
                if (!anim.IsDone)
                    AllDone = false;

                if (!anim.IsPaused)
                    AllPaused = false;
            }
        }

        public void Draw()
        {
            foreach (MenuAnimation anim in Animations)
            {
                anim.Draw();
            }
        }

        public void JumpToLast()
        {
            foreach (MenuAnimation anim in Animations)
                anim.JumpToLast();

            // Set right away so IsDone is true before the next Update recomputes it.
            AllDone = true;
        }

        public void Play()
        {
            foreach (MenuAnimation anim in Animations)
                anim.Play();
        }

        public void TransitionToLastFromCurrent(float transitionTime)
        {
            foreach (MenuAnimation anim in Animations)
                anim.TransitionToLastFromCurrent(transitionTime);
        }

        public void Reset()
        {
            foreach (MenuAnimation anim in Animations)
                anim.Reset();
        }
    }
}
