using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PelroZa.Tests")]

namespace Highscores2
{
    /// <summary>
    /// One entry of the highscore table.
    /// </summary>
    public class Highscore
    {
        public DateTime Date;
        public string Gamertag;
        public string Gametype;
        public int Score;
        public int Rank;
        public string Note;
        /// <summary>
        /// True when the entry came from another gamer over the network.
        /// </summary>
        public bool Network;

        /// <summary>
        /// An empty entry, to be filled by Marshal from a file or a packet.
        /// </summary>
        internal Highscore() { }

        public Highscore(DateTime date, string gamertag, string gametype, int score, int rank, string note, bool network)
        {
            Date = date;
            Gamertag = gamertag;
            Gametype = gametype;
            Score = score;
            Rank = rank;
            Note = note;
            Network = network;
        }

        /// <summary>
        /// Passes every field through m, in one fixed order, so the same call writes and reads.
        /// </summary>
        public void Marshal(Marshal m)
        {
            m.Marshal("Date", ref Date);
            m.Marshal("Gamertag", ref Gamertag);
            m.Marshal("Gametype", ref Gametype);
            m.Marshal("Score", ref Score);
            m.Marshal("Rank", ref Rank);
            m.Marshal("Note", ref Note);
            m.Marshal("Network", ref Network);
        }
    }

    /// <summary>
    /// Writes the fields in order; a PacketWriter is a BinaryWriter too.
    /// </summary>
    internal class MarshalWriter : Marshal
    {
        readonly BinaryWriter writer;

        public MarshalWriter(BinaryWriter writer) { this.writer = writer; }

        public void Marshal(string name, ref DateTime date) { writer.Write(date.ToBinary()); }
        public void Marshal(string name, ref string txt) { writer.Write(txt); }
        public void Marshal(string name, ref int val) { writer.Write(val); }
        public void Marshal(string name, ref bool net) { writer.Write(net); }
    }

    /// <summary>
    /// Reads the fields back in the order MarshalWriter wrote them; a PacketReader is a BinaryReader too.
    /// </summary>
    internal class MarshalReader : Marshal
    {
        readonly BinaryReader reader;

        public MarshalReader(BinaryReader reader) { this.reader = reader; }

        public void Marshal(string name, ref DateTime date) { date = DateTime.FromBinary(reader.ReadInt64()); }
        public void Marshal(string name, ref string txt) { txt = reader.ReadString(); }
        public void Marshal(string name, ref int val) { val = reader.ReadInt32(); }
        public void Marshal(string name, ref bool net) { net = reader.ReadBoolean(); }
    }
}
