/*
 * Drives the game's highscore recording and highscore screen through the shared engine thread of
 * EngineFixture. Each test starts from a fresh XDG_DATA_HOME folder and a new PelroZa.Highscore,
 * so the table is empty. A test fills LevelDetails as a finished run would, or plays a run, or
 * calls AddHighscore. It then reads rows back through Storage.Instance.QueryHighscores, or reads
 * the texts of the highscore screen by reflection. Menu input goes through EngineFixture.Press,
 * which raises an action for pad one and steps two frames. Tests that open a screen end by
 * changing to MainMenu.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace PelroZa.Tests
{
    using Highscores2;

    /// <summary>
    /// The game's highscore jobs through PelroZa.Highscore and the states, each on an empty table in
    /// a folder of its own.
    /// </summary>
    public class HighscoreJobTests
    {
        /// <summary>
        /// A fixed date, so stored dates can be compared for equality after a save and a reload.
        /// </summary>
        static readonly DateTime Day = new DateTime(2011, 3, 4);

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public HighscoreJobTests()
        {
            EngineFixture.Do(() =>
            {
                // Set before the new Highscore exists, so the folder its storage opens through
                // LocalApplicationData is new and empty.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "pelroza-hs-" + Guid.NewGuid()));
                Engine.Highscore = new PelroZa.Highscore();
            });
            // The new table is only read during a frame (TableIsKeptForTheNextStart finds it empty
            // before one), so two frames let it settle before the test adds rows.
            EngineFixture.Frames(2);
        }

        static string[] ListedTexts()
        {
            string[] texts = null;
            // Runs on the engine thread. The screen keeps four texts per row (rank, gamertag,
            // note, score, as "1", "Ivy", "Co-Op", "99" below), so index 1 is the gamertag of the
            // top row.
            EngineFixture.Do(() => texts = ((IEnumerable)EngineFixture.Field(Engine.Highscore, "hiscoreText")).Cast<Text>().Select(t => t.Str).ToArray());
            return texts;
        }

        /// <summary>A new highscore screen on its menu, driven by pad one.</summary>
        static void OpenHighscoreMenu()
        {
            EngineFixture.Do(() =>
            {
                // The screen state is static and outlives a test, so it is put back to the menu
                // first.
                StateHighscore.State = Highscorestate.Menu;
                // A new screen object in the state map drops whatever an earlier test left in the
                // old one.
                Engine.mStateMap["Highscore"] = new StateHighscore();
                // Press defaults to pad one, so pad one must be the pad that drives the menus.
                Engine.PlayerStartIndex = PlayerIndex.One;
                Engine.ChangeState("Highscore");
            });
        }

        /// <summary>
        /// The shooter is always chosen; co-op and hardcore runs also choose the cleaner. The next
        /// tests expect a hardcore run to be recorded for player one only, under "H.C.".
        /// </summary>
        static void Details(bool survival, bool coop, bool hardcore, bool guest2, int score, string name1 = "Ann", string name2 = "Bob")
        {
            LevelDetails d = Engine.LevelDetails;
            d.SurvivalMode = survival;
            d.shooterChosen = true;
            d.cleanerChosen = coop || hardcore;
            d.HardcoreMode = hardcore;
            d.Player1Name = name1;
            d.Player2Name = name2;
            d.Player1IsGuest = false;
            d.Player2IsGuest = guest2;
            d.Score = score;
            d.Time = Day;
        }

        [Fact]
        public void RunEndingInGameOverIsRecordedAndItsListOpensHighlighted()
        {
            EngineFixture.Do(() =>
            {
                // Player one gets pad one's signed-in gamertag, and player two is a guest, so only
                // one row is expected.
                Details(true, false, false, true, 0, Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
                Engine.LevelDetails.LevelToLoad = 1;
                Engine.PlayerStartIndex = PlayerIndex.One;
                Engine.ChangeState("Ingame");
                // Set after entering the level. The stored score is checked against this value,
                // not against LevelDetails.Score, which is 0.
                ScoreHUD.TotalScore = 50000;
            });
            Level level = ((StateIngame)Engine.mStateMap["Ingame"]).level;
            Enemy enemy = null;
            // OnCleanerHit needs a living enemy, so frames run until one is out, for up to 3000
            // frames.
            Assert.True(EngineFixture.FramesUntil(() => (enemy = level.EnemyManager.Enemies.FirstOrDefault(e => e.IsAlive)) != null, 3000));
            // One hit takes 10 life (20 drops to 10 in LevelTests), so from 10 it ends the run.
            EngineFixture.Do(() => { level.Cleaner.Life = 10; level.OnCleanerHit(enemy); });
            Assert.True(EngineFixture.FramesUntil(() => Engine.GetCurrentState() is StateResult, 600));

            // Single also checks that the guest was left out. Only the shooter was chosen, so the
            // note is "Solo".
            Highscores2.Highscore entry = Storage.Instance.QueryHighscores(Engine.LevelDetails.Player1Name, "Survival").Single();
            Assert.Equal("Solo", entry.Note);
            Assert.True(entry.Score >= 50000);

            // Each press is followed by half a second of frames, for up to 40 rounds, until the
            // result screens lead on to the highscore screen.
            for (int i = 0; i < 40 && !(EngineFixture.Current is StateHighscore); i++)
            {
                EngineFixture.Press("MenuAccept");
                EngineFixture.Frames(30);
            }
            Assert.IsType<StateHighscore>(EngineFixture.Current);
            // The screen opens on the list for the run's mode, with the new entry marked.
            Assert.Equal(Highscorestate.SurvivalOffline, StateHighscore.State);
            Assert.True(Engine.Highscore.Highlight);
            // With 50000 points the entry outranks the default rows that entering the screen adds,
            // so it is the top row.
            Assert.Equal(entry.Gamertag, ListedTexts()[1]);
            EngineFixture.Press("MenuBack");
            EngineFixture.Frames(60);
            EngineFixture.Change("MainMenu");
        }

        [Fact]
        public void GuestsAreLeftOutAndEachPlayTypeIsRecordedUnderItsNote()
        {
            EngineFixture.Do(() =>
            {
                Details(false, true, false, false, 700);
                // With no arguments the row data comes from LevelDetails.
                Engine.Highscore.AddHighscore();
                Details(true, true, false, true, 800, "Cid", "Dee");
                Engine.Highscore.AddHighscore();
                Details(true, false, true, false, 900, "Eve");
                Engine.Highscore.AddHighscore();
                Details(false, false, false, false, 600, "Fay");
                Engine.Highscore.AddHighscore();
            });
            // Lists one mode as "Gamertag:Note" in the order the query returns.
            Func<string, string> list = mode => string.Join(",", Storage.Instance.QueryHighscores(null, mode).Select(h => h.Gamertag + ":" + h.Note));
            // 700 for Ann and Bob comes before Fay's 600.
            Assert.Equal("Ann:Co-Op,Bob:Co-Op,Fay:Solo", list("Story"));
            // Dee is a guest and is left out. Bob, player two of the hardcore run, is not recorded
            // either.
            Assert.Equal("Eve:H.C.,Cid:Co-Op", list("Survival"));
        }

        [Fact]
        public void OnlyARunInTheTopTwentyOfItsModeIsMarked()
        {
            EngineFixture.Do(() =>
            {
                // Adds the default rows to the Story table.
                Engine.Highscore.AddDefaultValues("Story");
                Details(false, false, false, false, 50, "Gus");
                Engine.Highscore.AddHighscore();
                // 50 points stays out of the top twenty after the defaults, so it is not marked.
                Assert.False(Engine.Highscore.CheckIfHighscore());

                Details(false, false, false, false, 5500, "Gus");
                Engine.Highscore.AddHighscore();
                Assert.True(Engine.Highscore.CheckIfHighscore());
                // A second check gives the same answer, so checking does not use up the result.
                Assert.True(Engine.Highscore.CheckIfHighscore());
            });
        }

        [Fact]
        public void TableIsKeptForTheNextStart()
        {
            EngineFixture.Do(() => Engine.Highscore.AddHighscore("Hal", 1234, "Survival", "Solo", Day));
            // A new Highscore stands for the next start of the game.
            EngineFixture.Do(() => Engine.Highscore = new PelroZa.Highscore());
            // Nothing is loaded until a frame has run.
            Assert.Empty(Storage.Instance.QueryHighscores(null, null));
            EngineFixture.Frames(1);
            Highscores2.Highscore kept = Storage.Instance.QueryHighscores("Hal", "Survival").Single();
            // Compares score, note and date in one assertion.
            Assert.Equal(new object[] { 1234, "Solo", Day }, new object[] { kept.Score, kept.Note, kept.Date });
        }

        [Fact]
        public void HighscoreScreenListsDefaultsAndFiltersByPlayType()
        {
            // Entering seeds the empty table with its default rows.
            OpenHighscoreMenu();
            // Added after the defaults are in, so the Survival table holds them plus Ivy.
            EngineFixture.Do(() => Engine.Highscore.AddHighscore("Ivy", 99, "Survival", "Co-Op", Day));
            // From the menu, one step down and accept opens the offline Survival list.
            EngineFixture.Press("MenuDown");
            EngineFixture.Press("MenuAccept");
            Assert.Equal(Highscorestate.SurvivalOffline, StateHighscore.State);
            // Twenty-one rows of four texts each.
            Assert.Equal(21 * 4, ListedTexts().Length);

            // The play-type filter is private, so it is set directly and the texts are rebuilt by
            // hand.
            FieldInfo filter = typeof(PelroZa.Highscore).GetField("gametypeFilter", BindingFlags.NonPublic | BindingFlags.Instance);
            EngineFixture.Do(() => { filter.SetValue(Engine.Highscore, 1); Engine.Highscore.BuildHighscoreTexts(); });
            // Filter 1 keeps only Co-Op rows, and Ivy's is the only Co-Op row. -1 below shows
            // every row again.
            Assert.Equal(new[] { "1", "Ivy", "Co-Op", "99" }, ListedTexts());
            EngineFixture.Do(() => { filter.SetValue(Engine.Highscore, -1); Engine.Highscore.BuildHighscoreTexts(); });
            Assert.Equal(21 * 4, ListedTexts().Length);

            EngineFixture.Press("MenuBack");
            // Sixty frames let the screen return from the list to its menu before the next press.
            EngineFixture.Frames(60);
            Assert.Equal(Highscorestate.Menu, StateHighscore.State);
            EngineFixture.Press("MenuBack");
            Assert.True(EngineFixture.FramesUntil(() => Engine.GetCurrentState() is StateMainMenu, 120));
        }

        [Fact]
        public void OnlineListNeedsTheFullGameAndShowsWhatTheSessionShares()
        {
            // The online entry of the trial leads to the buy screen.
            OpenHighscoreMenu();
            // The top menu entry is the online list. In trial mode it opens the buy screen
            // instead.
            EngineFixture.Press("MenuUp");
            EngineFixture.Press("MenuAccept");
            Assert.True(EngineFixture.FramesUntil(() => Engine.GetCurrentState() is StateBuy, 120));

            // Sessions left by earlier tests are dropped, so the game hosts the only one.
            ((IList)typeof(NetworkSession).GetField("sessions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // The finally block restores trial mode even when an assertion fails, for the tests
            // that follow.
            Guide.IsTrialMode = false;
            try
            {
                EngineFixture.Do(() => Engine.Highscore.AddHighscore("Jo", 300, "Survival", "Solo", Day));
                EngineFixture.Change("MainMenu");
                // In the main menu with the full game, two frames let the game host a session and
                // allow refreshing.
                EngineFixture.Frames(2);
                Assert.True(Engine.Highscore.OnlineEnabled);
                Assert.Equal(true, EngineFixture.Field(Engine.Highscore, "CanRefresh"));

                // A second gamer joins, receives the table and sends an entry of its own.
                NetworkSession peer = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null).Single());
                EngineFixture.Frames(2);
                PacketReader reader = new PacketReader();
                NetworkGamer sender;
                peer.LocalGamers[0].ReceiveData(reader, out sender);
                // The host sent its table to the new gamer.
                Assert.True(reader.Length > 0);

                PacketWriter writer = new PacketWriter();
                // The false Network flag written here is expected back as true, since rows that
                // arrive from a peer are marked.
                Network.WriteHighscore(writer, new Highscores2.Highscore(Day, "Kim", "Survival", 400, 1, "Solo", false));
                peer.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
                EngineFixture.Frames(2);
                Assert.True(Storage.Instance.QueryHighscores("Kim", null).Single().Network);

                OpenHighscoreMenu();
                EngineFixture.Press("MenuUp");
                EngineFixture.Press("MenuAccept");
                Assert.Equal(Highscorestate.SurvivalOnline, StateHighscore.State);
                // The online list shows the peer's row next to the local one.
                Assert.Contains("Kim", ListedTexts());
                Assert.Contains("Jo", ListedTexts());

                // Refresh drops the session; the game then finds a session again.
                NetworkSession again = null;
                EngineFixture.Do(() =>
                {
                    // Subscribed before the session is dropped, so the next session the game finds
                    // is caught.
                    Network.Instance.SessionEstablished += (o, e) => again = e.Session;
                    Network.Instance.DisposeSession();
                });
                EngineFixture.Frames(2);
                Assert.NotNull(again);
                peer.Dispose();
            }
            finally
            {
                // Back in trial mode and the main menu, whatever happened above.
                Guide.IsTrialMode = true;
                EngineFixture.Change("MainMenu");
            }
        }
    }
}
