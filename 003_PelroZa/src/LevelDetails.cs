/*
 * Plain data holder for a game session: mode flags (survival, hardcore, paused, game over), both
 * player names with guest flags, chosen shooter, cleaner and secondary indices, score, time, the
 * level to load and a MaxLevel of 10. All fields are public and mutable, and the class has no
 * behaviour of its own.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    public class LevelDetails
    {
        public bool GameOver = false;

        public bool SurvivalMode = false;

        public bool HardcoreMode = false;

        public string Name;
        public DateTime Time;
        public int Score;
        public int MaxLevel = 10;
        public bool LevelDone = false;

        public int shooterIndex;
        public int cleanerIndex;

        public bool cleanerChosen;
        public bool shooterChosen;

        public string Player1Name;
        public string Player2Name;

        public bool Player1IsGuest = false;

        public bool Player2IsGuest = false;

        public int LevelToLoad;

        public bool Paused = false;

        public bool ShowResult = false;

        public bool Reset = false;

        public int SecondaryID;
        public bool SecondaryChosen = false;
    }
}
