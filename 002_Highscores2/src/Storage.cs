using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    /// <summary>
    /// The local highscore table: adds, queries, and loads and saves it through the storage device.
    /// </summary>
    public class Storage : GameComponent
    {
        const string ContainerName = "Highscores2";
        const string FileName = "Highscores.dat";

        static Storage instance;

        List<Highscore> highscores = new List<Highscore>();
        StorageDevice device;
        bool autoSave;
        bool loadPending;

        public event EventHandler HighscoresChanged;
        public event EventHandler LoadComplete;
        public event EventHandler SaveComplete;
        public event EventHandler UserRefusedStorage;
        public event HighscoreEventHandler NewHighscoreFound;

        public static Storage Instance { get { return instance; } }

        Storage(Game game, bool autoSave)
            : base(game)
        {
            this.autoSave = autoSave;
        }

        /// <summary>
        /// Creates the storage, replacing any earlier one, and adds it to the game's components.
        /// With autoSave the table is saved whenever it changes.
        /// </summary>
        public static Storage Attach(Game game, bool autoSave)
        {
            if (instance != null)
                instance.Game.Components.Remove(instance);
            instance = new Storage(game, autoSave);
            game.Components.Add(instance);
            return instance;
        }

        /// <summary>
        /// Loads the table on the next Update. Fails while no storage device has been picked.
        /// </summary>
        public bool StartLoading()
        {
            if (device == null)
                return false;
            loadPending = true;
            return true;
        }

        /// <summary>
        /// Lets the gamer pick a storage device, then loads from it.
        /// </summary>
        public void ReselectStorage()
        {
            Guide.BeginShowStorageDeviceSelector(StorageSelected, null);
        }

        void StorageSelected(IAsyncResult result)
        {
            device = Guide.EndShowStorageDeviceSelector(result);
            if (device == null)
            {
                if (UserRefusedStorage != null)
                    UserRefusedStorage(this, EventArgs.Empty);
                return;
            }
            StartLoading();
        }

        public override void Update(GameTime gameTime)
        {
            if (loadPending)
            {
                loadPending = false;
                Load();
            }
            base.Update(gameTime);
        }

        public void AddHighscore(Highscore hi, bool network)
        {
            highscores.Add(hi);

            HighscoreEventArgs e = new HighscoreEventArgs();
            e.FromNetwork = network;
            e.Score = hi;
            e.RankInGametype = Array.IndexOf(QueryHighscores(null, hi.Gametype), hi) + 1;
            e.RankInGamertag = Array.IndexOf(QueryHighscores(hi.Gamertag, null), hi) + 1;
            if (NewHighscoreFound != null)
                NewHighscoreFound(this, e);
            if (HighscoresChanged != null)
                HighscoresChanged(this, EventArgs.Empty);

            if (autoSave)
                Save();
        }

        public Highscore[] QueryHighscores(string gamertag, string gametype)
        {
            return QueryHighscores(gamertag, gametype, null, null, int.MaxValue);
        }

        /// <summary>
        /// Best score first; a null filter matches any value, date keeps entries on or after it,
        /// and at most max entries come back.
        /// </summary>
        public Highscore[] QueryHighscores(string gamertag, string gametype, string note, DateTime? date, int max)
        {
            return Query(gamertag, gametype, note, date).Take(max).ToArray();
        }

        /// <summary>
        /// Like QueryHighscores, but only the best entry of each gamertag.
        /// </summary>
        public Highscore[] QueryUniqueHighscores(string gamertag, string gametype, string note, DateTime? date, int max)
        {
            return Query(gamertag, gametype, note, date).GroupBy(h => h.Gamertag).Select(g => g.First()).Take(max).ToArray();
        }

        IEnumerable<Highscore> Query(string gamertag, string gametype, string note, DateTime? date)
        {
            return highscores.Where(h => (gamertag == null || h.Gamertag == gamertag)
                && (gametype == null || h.Gametype == gametype)
                && (note == null || h.Note == note)
                && (date == null || h.Date >= date.Value))
                .OrderByDescending(h => h.Score);
        }

        void Load()
        {
            StorageContainer container = device.OpenContainer(ContainerName);
            string file = Path.Combine(container.Path, FileName);
            highscores.Clear();
            if (File.Exists(file))
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                {
                    MarshalReader m = new MarshalReader(reader);
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        Highscore hi = new Highscore();
                        hi.Marshal(m);
                        highscores.Add(hi);
                    }
                }
            }
            container.Dispose();

            if (LoadComplete != null)
                LoadComplete(this, EventArgs.Empty);
            if (HighscoresChanged != null)
                HighscoresChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the table to the storage device, once one has been picked.
        /// </summary>
        void Save()
        {
            if (device == null)
                return;
            StorageContainer container = device.OpenContainer(ContainerName);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(container.Path, FileName))))
            {
                writer.Write(highscores.Count);
                MarshalWriter m = new MarshalWriter(writer);
                foreach (Highscore hi in highscores)
                    hi.Marshal(m);
            }
            container.Dispose();

            if (SaveComplete != null)
                SaveComplete(this, EventArgs.Empty);
        }
    }
}
