/*
 * Shares the Storage highscore table with the other gamers of a network session. Attach creates
 * the single instance and adds it to the game's components. ShareSomeHighscores only sets a flag,
 * and the next Update either joins the first matching session or hosts a new one. Each Update
 * pumps the session, whose queued events drive the joined, left and ended handlers. It then reads
 * incoming packets, and each record in them is dispatched by its type byte through packetFuncs.
 * When a remote gamer joins, it is sent the whole local table. Received entries that are not
 * already known are added to Storage.Instance, which must exist before any traffic arrives.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
    /// <summary>
    /// Shares the highscore table with the other gamers of a network session: finds a session
    /// or hosts one, sends the table to every gamer that joins, and adds what others send.
    /// </summary>
    public class Network : GameComponent
    {
        /// <summary>
        /// Packet type byte: one Highscore follows.
        /// </summary>
        internal const byte HighscorePacket = 1;
        const int MaxGamers = 31;

        static Network instance;

        NetworkSession session;
        /// <summary>
        /// This value is written into session property 0, so searches only match sessions that
        /// advertise the same type.
        /// </summary>
        SessionType sessionType = SessionType.HighscoresOnly;
        bool lookingForSession;
        /// <summary>
        /// The writer and reader are reused for every packet. SendData empties the writer, and each
        /// received packet refills the reader from its start.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Maps a packet type byte to its handler. The constructor registers only HighscorePacket.
        /// </summary>
        Dictionary<byte, PacketFunc> packetFuncs = new Dictionary<byte, PacketFunc>();

        public event EventHandler SessionDisconnected;
        public event EventHandler TryingConnection;
        public event SessionEstablishedHandler SessionEstablished;
        public event GamerEventHandler GamerJoined;
        public event GamerEventHandler GamerLeft;

        public static Network Instance { get { return instance; } }

        Network(Game game)
            : base(game)
        {
            packetFuncs[HighscorePacket] = ReceiveHighscore;
        }

        public static Network Attach(Game game)
        {
            instance = new Network(game);
            game.Components.Add(instance);
            return instance;
        }

        /// <summary>
        /// Looks for a highscore session on the next Update, joining one or else hosting one.
        /// </summary>
        public void ShareSomeHighscores()
        {
            lookingForSession = true;
        }

        /// <summary>
        /// Clearing the field stops Update from pumping or reading the session. In the session code
        /// shown, disposing the host's session ends it for every other machine.
        /// </summary>
        public void DisposeSession()
        {
            session.Dispose();
            session = null;
            if (SessionDisconnected != null)
                SessionDisconnected(this, EventArgs.Empty);
        }

        public override void Update(GameTime gameTime)
        {
            if (lookingForSession)
            {
                // The flag is cleared before the search, so one request makes exactly one attempt.
                lookingForSession = false;
                FindSession();
            }
            if (session != null)
                session.Update();
            // A SessionEnded handler may have dropped the session during its Update.
            if (session != null)
                ReceivePackets();
            base.Update(gameTime);
        }

        void FindSession()
        {
            if (TryingConnection != null)
                TryingConnection(this, EventArgs.Empty);

            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[0] = (int)sessionType;
            // Searches PlayerMatch sessions with room for one local gamer and joins the first
            // match. Otherwise it hosts a session with one local gamer, MaxGamers in total and no
            // private slots.
            AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, properties);
            if (found.Count > 0)
                session = NetworkSession.Join(found[0]);
            else
                session = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, MaxGamers, 0, properties);

            // The session queues joins and raises them on its Update, so these handlers still see
            // the gamers present at Join or Create, the local one included.
            session.GamerJoined += new EventHandler<GamerJoinedEventArgs>(session_GamerJoined);
            session.GamerLeft += new EventHandler<GamerLeftEventArgs>(session_GamerLeft);
            session.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(session_SessionEnded);

            if (SessionEstablished != null)
            {
                SessionEstablishedEventArgs e = new SessionEstablishedEventArgs();
                e.Session = session;
                SessionEstablished(this, e);
            }
        }

        void session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Every gamer that joins gets the whole local table.
            if (!e.Gamer.IsLocal)
            {
                // Each entry is written into the same writer as a type byte followed by its
                // fields. The whole table therefore goes out as one packet, which ReceivePackets
                // splits record by record.
                foreach (Highscore hi in Storage.Instance.QueryHighscores(null, null))
                    WriteHighscore(packetWriter, hi);
                // Only the joining gamer receives the packet, and it is sent from the first local
                // gamer. Local gamers are skipped because they share this table already.
                session.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, e.Gamer);
            }
            if (GamerJoined != null)
            {
                GamerEventArgs args = new GamerEventArgs();
                args.Gamer = e.Gamer;
                args.Joined = true;
                GamerJoined(this, args);
            }
        }

        void session_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (GamerLeft != null)
            {
                GamerEventArgs args = new GamerEventArgs();
                args.Gamer = e.Gamer;
                args.Joined = false;
                GamerLeft(this, args);
            }
        }

        void session_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            DisposeSession();
        }

        /// <summary>
        /// Hands every record of every packet from a remote gamer to the PacketFunc of its type.
        /// </summary>
        void ReceivePackets()
        {
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(packetReader, out sender);
                    if (sender == null || sender.IsLocal)
                        continue;
                    // A handler must read exactly one record, so that the next ReadByte lands on
                    // the next record's type byte.
                    while (packetReader.Position < packetReader.Length)
                    {
                        byte type = packetReader.ReadByte();
                        packetFuncs[type](gamer, packetReader, sender, type);
                    }
                }
            }
        }

        internal static void WriteHighscore(PacketWriter writer, Highscore hi)
        {
            // The type byte is written first, then the fields in Highscore.Marshal order, which
            // MarshalReader reads back in the same order.
            writer.Write(HighscorePacket);
            hi.Marshal(new MarshalWriter(writer));
        }

        /// <summary>
        /// Adds a received entry as a network entry, unless the table holds it already.
        /// </summary>
        void ReceiveHighscore(LocalNetworkGamer player, PacketReader reader, NetworkGamer sender, byte type)
        {
            Highscore hi = new Highscore();
            hi.Marshal(new MarshalReader(reader));
            // The candidates share the entry's gamertag, gametype and note and are dated on or
            // after it. Only an exact match of both Date and Score counts as already known, so an
            // entry sent back again is dropped.
            foreach (Highscore known in Storage.Instance.QueryHighscores(hi.Gamertag, hi.Gametype, hi.Note, hi.Date, int.MaxValue))
                if (known.Date == hi.Date && known.Score == hi.Score)
                    return;
            // Network is overwritten here because the received record carried the sender's own
            // value.
            hi.Network = true;
            Storage.Instance.AddHighscore(hi, true);
        }
    }
}
