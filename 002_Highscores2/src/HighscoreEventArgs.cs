using System;

namespace Highscores2
{
    public class HighscoreEventArgs : EventArgs
    {
        /// <summary>
        /// True when the entry was received from another gamer.
        /// </summary>
        public bool FromNetwork;
        public Highscore Score;
        /// <summary>
        /// 1-based place of the entry among all entries of its gametype.
        /// </summary>
        public int RankInGametype;
        /// <summary>
        /// 1-based place of the entry among all entries of its gamertag.
        /// </summary>
        public int RankInGamertag;
    }
}
