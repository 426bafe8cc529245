/*
 * Event data carrying a network gamer and a Joined flag.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
    public class GamerEventArgs : EventArgs
    {
        public Gamer Gamer;
        public bool Joined;
    }
}
