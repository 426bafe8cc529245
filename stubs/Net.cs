// Stand-in for Microsoft.Xna.Framework.Net (XNA 3.1 Xbox LIVE / System Link sessions), which
// MonoGame does not have and which is not rebuilt here. Sessions live in this process only: each
// NetworkSession object is one machine's view of a session, Find sees the sessions created in this
// process, and data sent by a gamer reaches the other gamers of the session as packets. Joins,
// leaves and the end of a session are raised by the next Update of each view, as in XNA.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum SendDataOptions { ReliableInOrder = 3 }

    /// <summary>Eight optional numbers that describe a session; a search matches the set ones.</summary>
    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index] { get { return values[index]; } set { values[index] = value; } }

        public int Count { get { return values.Length; } }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers) { }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, byte id, bool isHost)
        {
            Gamertag = gamertag;
            Id = id;
            IsHost = isHost;
        }

        public byte Id { get; private set; }

        public bool IsHost { get; private set; }

        /// <summary>True on the machine the gamer plays on.</summary>
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        internal readonly Queue<KeyValuePair<byte, byte[]>> Inbox = new Queue<KeyValuePair<byte, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag, byte id, bool isHost)
            : base(gamertag, id, isHost)
        {
            this.session = session;
        }

        public bool IsDataAvailable { get { return Inbox.Count > 0; } }

        /// <summary>Sends the written bytes to every other gamer of the session and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            session.Send(data.TakeBytes(), Id, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            session.Send(data.TakeBytes(), Id, recipient);
        }

        /// <summary>Puts the oldest packet into the reader, from its start, and returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte, byte[]> packet = Inbox.Dequeue();
            sender = session.FindGamer(packet.Key);
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] TakeBytes()
        {
            byte[] bytes = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position { get { return (int)BaseStream.Position; } }

        internal void Fill(byte[] bytes)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(bytes, 0, bytes.Length);
            BaseStream.Position = 0;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs { }

    /// <summary>A session found by NetworkSession.Find, to be joined.</summary>
    public class AvailableNetworkSession
    {
        internal readonly SharedSession Shared;

        internal AvailableNetworkSession(SharedSession shared) { Shared = shared; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }
    }

    /// <summary>What the machines of one session share: the session list entry.</summary>
    internal class SharedSession
    {
        public NetworkSessionType Type;
        public NetworkSessionProperties Properties;
        public int MaxGamers;
        public byte NextId;
        public readonly List<NetworkSession> Machines = new List<NetworkSession>();
    }

    public sealed class NetworkSession : IDisposable
    {
        static readonly List<SharedSession> sessions = new List<SharedSession>();

        readonly SharedSession shared;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly Queue<Action> pending = new Queue<Action>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession(SharedSession shared, int maxLocalGamers, bool host)
        {
            this.shared = shared;
            foreach (NetworkSession machine in shared.Machines)
                foreach (LocalNetworkGamer gamer in machine.localGamers)
                    AddGamer(new NetworkGamer(gamer.Gamertag, gamer.Id, gamer.IsHost));
            shared.Machines.Add(this);

            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                if (localGamers.Count == maxLocalGamers)
                    break;
                LocalNetworkGamer local = new LocalNetworkGamer(this, signedIn.Gamertag, shared.NextId++, host && localGamers.Count == 0);
                localGamers.Add(local);
                foreach (NetworkSession machine in shared.Machines)
                    machine.AddGamer(machine == this ? local : new NetworkGamer(local.Gamertag, local.Id, local.IsHost));
            }
        }

        public GamerCollection<NetworkGamer> AllGamers { get { return new GamerCollection<NetworkGamer>(allGamers); } }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return new GamerCollection<LocalNetworkGamer>(localGamers); } }

        public NetworkGamer Host { get { return allGamers.Find(g => g.IsHost); } }

        /// <summary>Opens a new session hosted by the signed-in gamers of this machine.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            SharedSession shared = new SharedSession { Type = sessionType, Properties = sessionProperties, MaxGamers = maxGamers };
            sessions.Add(shared);
            return new NetworkSession(shared, maxLocalGamers, true);
        }

        /// <summary>The sessions of that type with room left whose properties match every property
        /// set in the search.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (SharedSession shared in sessions)
            {
                int gamers = 0;
                foreach (NetworkSession machine in shared.Machines)
                    gamers += machine.localGamers.Count;
                if (shared.Type != sessionType || gamers + maxLocalGamers > shared.MaxGamers)
                    continue;
                bool matches = true;
                for (int i = 0; searchProperties != null && i < searchProperties.Count; i++)
                    if (searchProperties[i] != null && (shared.Properties == null || shared.Properties[i] != searchProperties[i]))
                        matches = false;
                if (matches)
                    found.Add(new AvailableNetworkSession(shared));
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>Joins with the signed-in gamers of this machine.</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return new NetworkSession(availableSession.Shared, Gamer.SignedInGamers.Count, false);
        }

        /// <summary>Raises the joins, leaves and session end that happened since the last Update.</summary>
        public void Update()
        {
            while (pending.Count > 0)
                pending.Dequeue()();
        }

        /// <summary>Leaves the session. When the host leaves, the session ends for everyone.</summary>
        public void Dispose()
        {
            shared.Machines.Remove(this);
            bool hostLeft = localGamers.Exists(g => g.IsHost);
            if (hostLeft)
                sessions.Remove(shared);
            foreach (NetworkSession machine in shared.Machines)
            {
                foreach (LocalNetworkGamer gamer in localGamers)
                    machine.RemoveGamer(gamer.Id);
                if (hostLeft)
                    machine.pending.Enqueue(() => { if (machine.SessionEnded != null) machine.SessionEnded(machine, new NetworkSessionEndedEventArgs()); });
            }
        }

        void AddGamer(NetworkGamer gamer)
        {
            allGamers.Add(gamer);
            pending.Enqueue(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer)); });
        }

        void RemoveGamer(byte id)
        {
            NetworkGamer gamer = FindGamer(id);
            allGamers.Remove(gamer);
            pending.Enqueue(() => { if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer)); });
        }

        internal NetworkGamer FindGamer(byte id)
        {
            return allGamers.Find(g => g.Id == id);
        }

        internal void Send(byte[] data, byte senderId, NetworkGamer recipient)
        {
            foreach (NetworkSession machine in shared.Machines)
                foreach (LocalNetworkGamer gamer in machine.localGamers)
                    if (gamer.Id != senderId && (recipient == null || gamer.Id == recipient.Id))
                        gamer.Inbox.Enqueue(new KeyValuePair<byte, byte[]>(senderId, data));
        }
    }
}
