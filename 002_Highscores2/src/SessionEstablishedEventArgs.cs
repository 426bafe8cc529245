/*
 * Event data carrying the NetworkSession that was established, in its Session field.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
    public class SessionEstablishedEventArgs: EventArgs
    {
        public NetworkSession Session;
    }
}
