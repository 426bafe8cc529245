// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the guide and the
// marketplace), which MonoGame does not have and which is not rebuilt here. One signed-in,
// non-guest profile sits on PlayerIndex.One, named after the OS user; the guide never shows,
// the marketplace and sign-in panels open nothing and buy nothing, and the game stays in trial.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode { AtMenu, StoryMode, SurvivalMode }

    public class Gamer
    {
        public string Gamertag { get; set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(
            new SignedInGamer { Gamertag = Environment.UserName, PlayerIndex = PlayerIndex.One });

        public override string ToString() { return Gamertag; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; set; }
        public bool IsGuest { get; set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; set; } = true;
        public bool AllowPurchaseContent { get; set; } = true;
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers;

        public SignedInGamerCollection(params SignedInGamer[] signedIn) { gamers = new List<SignedInGamer>(signedIn); }

        /// <summary>The gamer signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return gamers.Find(g => g.PlayerIndex == index); } }

        public int Count { get { return gamers.Count; } }

        public IEnumerator<SignedInGamer> GetEnumerator() { return gamers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static partial class Guide
    {
        /// <summary>Nothing is ever bought here: trial until a test's own call says otherwise.</summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player) { }

        public static void ShowSignIn(int paneCount, bool onlineOnly) { }
    }
}
