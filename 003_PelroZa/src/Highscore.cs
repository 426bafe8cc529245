/*
 * Keeps the high score table on top of the Highscores2 storage and network components. The
 * constructor attaches storage, hooks its events and starts loading; events are logged through
 * PrintEvent, and a changed or new score makes BuildHighscoreTexts rebuild four Text entries per
 * score (rank, name, play-type note, score). The rebuild filters by ModeFilter and by the play
 * type chosen with the d-pad. While the Highscore state shows, Update scrolls those entries and
 * switches filters, and DrawTexts draws the visible ones, shortening long strings and highlighting
 * the row that MarkedScore points to. AddHighscore() records a finished run from
 * Engine.LevelDetails, storing the mode as the game type and the play type as the note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Highscores2;

namespace PelroZa
{
    public class Highscore
    {
        /// <summary>
        /// Index into hiscoreText of the first of the four entries in the row to highlight. A
        /// negative value such as −4 matches no index, so nothing is highlighted.
        /// </summary>
        int MarkedScore;
        public bool Highlight;
        public bool LocalOnly;

        /// <summary>
        /// Screen layout in pixels: rows start at StartY and are SpaceBetweenScore apart, and
        /// columns sit at the X values. MinY and MaxY bound where the first and last rows may be
        /// scrolled to.
        /// </summary>
        int MaxY = 490;
        int MinY = 180;
        int StartY = 180;
        int RankX = 220;
        int NameX = 260;
        int TypeX = 655;
        int ScoreX = 765;
        int SpaceBetweenScore = 40;
        int MaxTextWidth = 300;
        /// <summary>
        /// Distance one shoulder-button press scrolls, short of the MinY/MaxY limits.
        /// </summary>
        int JumpLength = 300;

        public static Color TextColor = Color.White;

        public string ModeFilter;

        /// <summary>
        /// Set when a network session is established and cleared when X disposes it, which allows
        /// one refresh per session.
        /// </summary>
        bool CanRefresh;
        public bool OnlineEnabled;
        public bool HighscoreFound;
        public bool HighscoreCalculated;
        bool TriedSetupNetwork;
        /// <summary>
        /// Indexed by gametypeFilter (0–2) to give the note filter. These strings must match the
        /// notes that AddHighscore() writes.
        /// </summary>
        static string[] gametypes = new string[] { "H.C.", "Co-Op", "Solo"};
        static string[] gamemodes = new string[] { "Survival", "Story" };



        SpriteFont spriteFont;
        SpriteFont textFont;

        /// <summary>
        /// Previous and current input states; a press counts only on the frame its button goes from
        /// up to down.
        /// </summary>
        GamePadState oldGp, curGp;
        KeyboardState oldKb, curKb;

        /// <summary>
        /// Log of storage and network events, holding at most 15 entries, each fading as newer ones
        /// arrive.
        /// </summary>
        List<Text> events = new List<Text>();
        List<Text> hiscoreText = new List<Text>();

        /// <summary>
        /// −1 shows every play type; 0 to 2 select an entry of gametypes.
        /// </summary>
        int gametypeFilter = -1;


        public Highscore()
        {
            //Create a new high score storage instance
            Highscores2.Storage st = Highscores2.Storage.Attach(Engine.game, true); ;


            //Add some event handling
            st.HighscoresChanged += new EventHandler(HighscoresChanged);
            // Most handlers only log their event. HighscoresChanged and NewHighscoreFound also
            // rebuild the table.
            st.LoadComplete += new EventHandler(st_LoadComplete);
            st.NewHighscoreFound += new HighscoreEventHandler(st_NewHighscoreFound);
            st.SaveComplete += new EventHandler(st_SaveComplete);
            st.UserRefusedStorage += new EventHandler(st_UserRefusedStorage);

            //Start loading out of band - this will also load the highscores from cloud storage
            //if needed; if we havent picked a storage device yet, loading fails so we 
            //can let gamer services pick one.
            if (!st.StartLoading())
            {
                st.ReselectStorage();
            }

            Initialize();
        }

        public void TrySetupNetworkHighScore()
        {
            // The search runs once per instance. The first signed-in gamer allowed online sessions
            // attaches the network component and hooks its events. If no gamer qualifies,
            // OnlineEnabled stays false, and TriedSetupNetwork still blocks later attempts.
            if (!TriedSetupNetwork)
            {
                //Try to setup an online high score network
                OnlineEnabled = false;
                foreach (SignedInGamer user in Gamer.SignedInGamers)
                {
                    if (user.Privileges.AllowOnlineSessions)
                    {
                        Highscores2.Network nw = Highscores2.Network.Attach(Engine.game);

                        //Setup the size of the network session
                        nw.ShareSomeHighscores();

                        //Add some event handling
                        nw.SessionDisconnected += new EventHandler(nw_SessionDisconnected);
                        nw.SessionEstablished += new SessionEstablishedHandler(nw_SessionEstablished);
                        nw.TryingConnection += new EventHandler(nw_TryingConnection);
                        nw.GamerJoined += new GamerEventHandler(nw_GamerJoined);
                        nw.GamerLeft += new GamerEventHandler(nw_GamerLeft);


                        //If we find a valid gamer, there is no point looking for more.
                        OnlineEnabled = true;
                        break;
                    }
                }
                TriedSetupNetwork = true;
            }
        }

        void st_UserRefusedStorage(object sender, EventArgs e)
        {
            PrintEvent("User Refused Storage");
        }

        void nw_GamerLeft(object sender, GamerEventArgs e)
        {
            PrintEvent("GamerLeft: " + e.Gamer.Gamertag);
        }

        void nw_GamerJoined(object sender, GamerEventArgs e)
        {
            PrintEvent("GamerJoined: " + e.Gamer.Gamertag);
        }

        void nw_TryingConnection(object sender, EventArgs e)
        {
            PrintEvent("Retrying Connection");
        }

        void nw_SessionEstablished(object sender, SessionEstablishedEventArgs e)
        {
            PrintEvent("Session Established: " + e.Session.Host.Gamertag);
            // Enables the refresh button for this session.
            CanRefresh = true;
        }

        void nw_SessionDisconnected(object sender, EventArgs e)
        {
            PrintEvent("Session Disconnected");
            //We've lost the session, so lets try to locate a new one, we wont actually
            //join the new network, but this will let the highscore know that if it sets up
            //a new session, we are here
            Highscores2.Network.Instance.ShareSomeHighscores();
        }



        void st_SaveComplete(object sender, EventArgs e)
        {
            PrintEvent("SaveComplete");
        }

        void st_NewHighscoreFound(object sender, Highscores2.HighscoreEventArgs e)
        {
            // Logs the network flag, gamertag, score, game type and both ranks, then rebuilds the
            // table so the new score shows.
            PrintEvent(string.Format("NewHighscoreFound {0} {1} {2} {3} {4} {5}", e.FromNetwork, e.Score.Gamertag, e.Score.Score, e.Score.Gametype, e.RankInGametype, e.RankInGamertag));
            BuildHighscoreTexts();
        }

        void st_LoadComplete(object sender, EventArgs e)
        {
            PrintEvent("LoadComplete");
        }

        public void HighscoresChanged(object sender, EventArgs e)
        {
            PrintEvent("HighscoresChanged");
            BuildHighscoreTexts();
        }

        void PrintEvent(string str)
        {
            // Every existing entry fades by 10 alpha. Since at most 15 entries remain, the
            // faintest one has alpha 255 − 14 × 10 = 115.
            for (int i = 0; i < events.Count; i++)
            {
                events[i].Color.A -= 10;
            }

            // New entries go below the others, 20 pixels apart starting from y = 80. Past 15
            // entries the oldest is dropped and all move up 20: the sixteenth is created at 380
            // and ends at 360, with the top one at 80.
            Text t = new Text(new Vector2(400, 80 + events.Count * 20), str);

            events.Add(t);

            if (events.Count > 15)
            {
                events.RemoveAt(0);
                for (int i = 0; i < events.Count; i++)
                {
                    events[i].Pos.Y -= 20;
                }
            }

        }


        public void Initialize()
        {
            LoadContent();
        }


        /// <summary>
        /// Fills in a bunch of dummy player names and scores, so the high score
        /// table doesn't look empty before you have played the game a few times.
        /// </summary>
        public void AddDefaultValues(string mode)
        {
            // Seeds 20 entries scoring from 30000 down to 100 for the given mode, all with the
            // Solo note and Engine.StandardDate. They go through the public overload, so mode is
            // stored as the game type.
            AddHighscore("Avery K", 30000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Blake P", 25000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Casey L", 20000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Dana W", 18000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Eli F", 16000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Flynn O", 14000, mode, "Solo", Engine.StandardDate);
            AddHighscore("kaystar's mom", 12000, mode, "Solo", Engine.StandardDate);
            AddHighscore("kaystar's dad", 10000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Harper J", 8000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Indy Q", 6000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Jules B", 5000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Kit D", 4000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Lane G", 3000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Milo E", 2000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Noa H", 1000, mode, "Solo", Engine.StandardDate);
            AddHighscore("Ori T", 500, mode, "Solo", Engine.StandardDate);
            AddHighscore("Pax V", 400, mode, "Solo", Engine.StandardDate);
            AddHighscore("Quill", 300, mode, "Solo", Engine.StandardDate);
            AddHighscore("Rook", 200, mode, "Solo", Engine.StandardDate);
            AddHighscore("Sable", 100, mode, "Solo", Engine.StandardDate);
        }

        public void LoadContent()
        {
            // spriteFont is loaded from "ConsoleFont" and textFont from "textFont"; DrawTexts
            // measures and draws with spriteFont, so that is the font the table uses.
            spriteFont = Engine.mContentManager.Load<SpriteFont>("Fonts/ConsoleFont");
            textFont = Engine.mContentManager.Load<SpriteFont>("Fonts/textFont");
        }


        /// <summary>
        /// Allows the user to scroll through the high score table.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Input is acted on only while the highscore state is showing; the current pad and
            // keyboard states are kept up to date meanwhile, so a button held on entering is no
            // fresh press.
            if (Engine.GetCurrentState() == Engine.mStateMap["Highscore"])
            {
                oldGp = curGp;
                curGp = GamePad.GetState(Engine.PlayerStartIndex);

                oldKb = curKb;
                curKb = Keyboard.GetState(Engine.PlayerStartIndex);

                // Stick Y is reduced to −1, 0 or 1, giving a fixed scroll of 3 pixels per frame.
                float dir = curGp.ThumbSticks.Left.Y;
                if (Math.Abs(dir) < InputManager.Deadzone)
                {
                    dir = 0;
                }
                else if (dir > InputManager.Deadzone)
                {
                    dir = 1;
                }
                else if (dir < -InputManager.Deadzone)
                {
                    dir = -1;
                }

                if (hiscoreText.Count > 0)
                {
                    // Stick down moves all rows up only while the last row is still below MaxY.
                    // Stick up moves them down only while the first row is above MinY. Either way
                    // the list ends at most one 3-pixel step past its limit.
                    if (dir < 0)
                    {
                        if (hiscoreText[hiscoreText.Count - 1].Pos.Y > MaxY)
                        {
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y += dir * 3;
                            }
                        }
                    }
                    else if (dir > 0)
                    {
                        if (hiscoreText[0].Pos.Y < MinY)
                        {
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y += dir * 3;
                            }
                        }
                    }
                }
                // The right shoulder pages down by JumpLength while the last row is at least 300
                // below MaxY. Otherwise it snaps that row to MaxY: a last row at 620 moves
                // everything up by 130.
                if (curGp.IsButtonDown(Buttons.RightShoulder) && !oldGp.IsButtonDown(Buttons.RightShoulder))
                {
                    if (hiscoreText.Count > 0)
                    {
                        if (hiscoreText[hiscoreText.Count - 1].Pos.Y >= (MaxY + JumpLength))
                        {
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y -= JumpLength;
                            }
                        }

                        else if (hiscoreText[hiscoreText.Count - 1].Pos.Y > MaxY)
                        {
                            int diff = ((int)hiscoreText[hiscoreText.Count - 1].Pos.Y - MaxY);
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y -= diff;
                            }
                        }
                    }
                }
                // The left shoulder mirrors this. It pages up by 300 while the first row's Y is at
                // most MinY − 300 (−120); otherwise it snaps the first row to MinY.
                if (curGp.IsButtonDown(Buttons.LeftShoulder) && !oldGp.IsButtonDown(Buttons.LeftShoulder))
                {
                    if (hiscoreText.Count > 0)
                    {
                        if (hiscoreText[0].Pos.Y <= (MinY - JumpLength))
                        {
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y += JumpLength;
                            }
                        }
                        else if (hiscoreText[0].Pos.Y < MinY)
                        {
                            int diff = MinY - (int)hiscoreText[0].Pos.Y;
                            foreach (Text t in hiscoreText)
                            {
                                t.Pos.Y += diff;
                            }
                        }
                    }
                }
                if (curGp.IsButtonDown(Buttons.X) && !oldGp.IsButtonDown(Buttons.X) && CanRefresh && OnlineEnabled)
                {
                    // Disposing the session is the refresh action. CanRefresh stays false until
                    // nw_SessionEstablished sets it again.
                    CanRefresh = false;
                    Highscores2.Network.Instance.DisposeSession();
                }
                if (curGp.IsButtonDown(Buttons.DPadLeft) && !oldGp.IsButtonDown(Buttons.DPadLeft)
                    || curKb.IsKeyDown(Keys.Left) && !oldKb.IsKeyDown(Keys.Left))
                {
                    // Left and right cycle gametypeFilter through −1, 0, 1, 2 and wrap: left from
                    // −1 goes to 2, right from 2 goes to −1. Each change rebuilds the table.
                    if (gametypeFilter == -1)
                        gametypeFilter = gametypes.Length;
                    gametypeFilter--;
                    BuildHighscoreTexts();

                }
                if (curGp.IsButtonDown(Buttons.DPadRight) && !oldGp.IsButtonDown(Buttons.DPadRight)
                    || curKb.IsKeyDown(Keys.Right) && !oldKb.IsKeyDown(Keys.Right))
                {
                    gametypeFilter++;
                    if (gametypeFilter == gametypes.Length)
                        gametypeFilter = -1;
                    BuildHighscoreTexts();
                }
            }
            else
            {
                curGp = GamePad.GetState(Engine.PlayerStartIndex);
                curKb = Keyboard.GetState(Engine.PlayerStartIndex);
            }
        }

        public void BuildHighscoreTexts()
        {
            hiscoreText.Clear();

            Highscores2.Highscore[] scores;
            // The chosen play type filters on the note; -1 shows every play type.
            string note = gametypeFilter == -1 ? null : gametypes[gametypeFilter];

            // LocalOnly lists up to 1000 entries from QueryHighscores; otherwise up to 100 come
            // from QueryUniqueHighscores. ModeFilter goes in the game type argument and note in
            // the note argument.
            if (LocalOnly)
            {
                scores = Highscores2.Storage.Instance.QueryHighscores(null, ModeFilter, note, null, 1000);
            }
            else
            {
                scores = Highscores2.Storage.Instance.QueryUniqueHighscores(null, ModeFilter, note, null, 100);
            }

            // The run CheckIfHighscore found is marked where this list shows it, or not at all.
            MarkedScore = -4;
            for (int i = 0; i < scores.Length; i++)
            {
                Highscores2.Highscore hiScore = scores[i];
                // The run is found by matching its date, name and score against
                // Engine.LevelDetails. Only the first match is marked.
                if (MarkedScore < 0 && hiScore.Date == Engine.LevelDetails.Time && hiScore.Gamertag == Engine.LevelDetails.Name && hiScore.Score == Engine.LevelDetails.Score)
                    MarkedScore = i * 4;
                // Four Texts are added per score in a fixed order, so row i owns indexes 4i to 4i
                // + 3 and sits at StartY + 40i. For example, the third row (i = 2) is at y 260.
                hiscoreText.Add(new Text(new Vector2(RankX, StartY + SpaceBetweenScore * i), (i + 1).ToString()));
                hiscoreText.Add(new Text(new Vector2(NameX, StartY + SpaceBetweenScore * i), hiScore.Gamertag));
                hiscoreText.Add(new Text(new Vector2(TypeX, StartY + SpaceBetweenScore * i), hiScore.Note));
                hiscoreText.Add(new Text(new Vector2(ScoreX, StartY + SpaceBetweenScore * i), hiScore.Score.ToString()));
            }
        }

        /// <summary>
        /// Adds a new player&score to the high score storage.
        /// </summary>
        public void AddHighscore(string name1, string name2, int score, string type, string note, DateTime time)
        {
            
            // Co-op entry: both player names are joined with " + " into one name.
            AddHighscore(name1 + " + " + name2, type, score, note, time, false);
        }

        public void AddHighscore(string name, int score, string type, string note, DateTime time)
        {
            AddHighscore(name, type, score, note, time, false);
        }

        /// <summary>
        /// Shared by both public overloads, which pass network as false. Its argument order differs
        /// from theirs, with gametype before score.
        /// </summary>
        private void AddHighscore(string name, string gametype, int score, string note, DateTime time, bool network)
        {
            int rank = Engine.mRandom.Next(10) + 1;

            Highscores2.Highscore hi = new Highscores2.Highscore(time, name, gametype, score, rank, note, network);
            Highscores2.Storage.Instance.AddHighscore(hi, network); //Stores player highscore
        }
      


        public void AddHighscore()
        {
            // Records the finished run under "Survival" or "Story". Co-op without hardcore stores
            // one Co-Op entry per non-guest player, and hardcore co-op stores only player 1 under
            // H.C. Any other line-up stores player 1 as Solo, and guests are never stored.
            if (Engine.LevelDetails.SurvivalMode)
            {
                if (Engine.LevelDetails.shooterChosen == true && Engine.LevelDetails.cleanerChosen == true)
                {
                    if (!Engine.LevelDetails.HardcoreMode)
                    {
                        if (Engine.LevelDetails.Player1IsGuest == false)
                        {
                            // LevelDetails.Name ends as the last player stored (player 2 when both
                            // are signed in), which is the name CheckIfHighscore and
                            // BuildHighscoreTexts look for. If nobody is stored it keeps its old
                            // value.
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;

                            Engine.Highscore.AddHighscore(Engine.LevelDetails.Player1Name, Engine.LevelDetails.Score, "Survival", "Co-Op", Engine.LevelDetails.Time);
                        }
                        if (Engine.LevelDetails.Player2IsGuest == false)
                        {
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player2Name;
                            Engine.Highscore.AddHighscore(Engine.LevelDetails.Player2Name, Engine.LevelDetails.Score, "Survival", "Co-Op", Engine.LevelDetails.Time);
                        }
                    }
                    else
                    {
                        if (Engine.LevelDetails.Player1IsGuest == false)
                        {
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;
                            Engine.Highscore.AddHighscore(Engine.LevelDetails.Name, Engine.LevelDetails.Score, "Survival", "H.C.", Engine.LevelDetails.Time);
                        }
                    }
                }
                else
                {
                    if (Engine.LevelDetails.Player1IsGuest == false)
                    {
                        Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;
                        Engine.Highscore.AddHighscore(Engine.LevelDetails.Name, Engine.LevelDetails.Score, "Survival", "Solo", Engine.LevelDetails.Time);
                    }
                }
            }

            else
            {
                if (Engine.LevelDetails.shooterChosen == true && Engine.LevelDetails.cleanerChosen == true)
                {
                    if (!Engine.LevelDetails.HardcoreMode)
                    {
                        if (Engine.LevelDetails.Player1IsGuest == false)
                        {
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;

                            Engine.Highscore.AddHighscore(Engine.LevelDetails.Player1Name, Engine.LevelDetails.Score, "Story", "Co-Op", Engine.LevelDetails.Time);
                        }

                        if (Engine.LevelDetails.Player2IsGuest == false)
                        {
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player2Name;
                            Engine.Highscore.AddHighscore(Engine.LevelDetails.Player2Name, Engine.LevelDetails.Score, "Story", "Co-Op", Engine.LevelDetails.Time);
                        }
                    }

                    else
                    {
                        if (Engine.LevelDetails.Player1IsGuest == false)
                        {
                            Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;
                            AddHighscore(Engine.LevelDetails.Name, Engine.LevelDetails.Score, "Story", "H.C.", Engine.LevelDetails.Time);
                        }
                    }
                }

                else
                {
                    if (Engine.LevelDetails.Player1IsGuest == false)
                    {
                        Engine.LevelDetails.Name = Engine.LevelDetails.Player1Name;
                        AddHighscore(Engine.LevelDetails.Name, Engine.LevelDetails.Score, "Story", "Solo", Engine.LevelDetails.Time);
                    }
                }
            }
        }

        public void DrawTexts()
        {

            for (int i = 0; i < hiscoreText.Count; i++)
            {
                // Only rows with Y strictly between MinY − 50 and MaxY + 110 (130 to 600) are
                // drawn, so rows scrolled off either end disappear.
                if (hiscoreText[i].Pos.Y > MinY - 50 && hiscoreText[i].Pos.Y < MaxY + 110)
                {

                    string s = hiscoreText[i].Str;
                    if (spriteFont.MeasureString(s).X > MaxTextWidth)
                    {
                        string buffer = s;
                        // Characters are cut from the end until the text with "..." added fits
                        // MaxTextWidth.
                        while (spriteFont.MeasureString(buffer + "...").X > MaxTextWidth)
                        {
                            buffer = buffer.Remove(buffer.Length - 1, 1);
                        }
                        s = buffer + "...";
                    }

                    // When Highlight is set, the four entries starting at MarkedScore are drawn in
                    // green.
                    if (i >= MarkedScore && i < (MarkedScore + 4) && Highlight)
                    {
                        Engine.mSpriteBatch.DrawString(spriteFont, s, hiscoreText[i].Pos, Color.Green);
                    }
                    else
                    {
                        Engine.mSpriteBatch.DrawString(spriteFont, s, hiscoreText[i].Pos, TextColor);
                    }

                }
            }
        }

        public void DrawEvents()
        {
        }

        /// <summary>
        /// Checks whether the score of the last playthrough is among the top entries
        /// of the current mode, and if so marks it so it can be highlighted.
        /// </summary>
        public bool CheckIfHighscore()
        {
            Highscores2.Highscore[] scores;

            // Searches the top 20 of the current mode across all play types. The index found here
            // belongs to this query, but BuildHighscoreTexts recomputes MarkedScore against its
            // own filtered list, so a later rebuild replaces it.
            if (Engine.LevelDetails.SurvivalMode)
            {
                scores = Highscores2.Storage.Instance.QueryHighscores(null, "Survival", null, null, 20);
            }
            else
            {
                scores = Highscores2.Storage.Instance.QueryHighscores(null, "Story", null, null, 20);
            }

            for (int i = 0; i < scores.Length; i++)
            {
                if (scores[i].Date == Engine.LevelDetails.Time && scores[i].Gamertag == Engine.LevelDetails.Name && scores[i].Score == Engine.LevelDetails.Score)
                {
                    MarkedScore = i * 4;
                    return true;
                }
            }
            return false;
        }

        public void Draw(GameTime gameTime)
        {
            DrawTexts();
        }
    }

    /// <summary>
    /// Mutable label: Update scrolls entries by changing Pos in place on the shared instances, and
    /// PrintEvent fades entries by lowering the alpha of Color.
    /// </summary>
    public class Text
    {
        public Vector2 Pos;
        public string Str;
        public Color Color = Color.White;

        public Text(Vector2 p, string s)
        {
            Pos = p;
            Str = s;
        }
    }
}
