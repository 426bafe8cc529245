/*
 * Tests the Storage and Network singletons of Highscores2 on their own, attached to one bare Game,
 * with no Engine. Each test gets its own XDG_DATA_HOME folder, which is deleted afterwards. Rows
 * are added with AddHighscore and read back with the query methods, written as gamertag and score,
 * for example "a50". Saving and loading are checked by attaching a second Storage to the same
 * folder. Network is checked by joining its session from a second NetworkSession and exchanging
 * packets with it.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace PelroZa.Tests
{
    using Highscores2;

    /// <summary>
    /// Storage and Network are singletons, so all their tests live in this one class.
    /// </summary>
    public class Highscores2Tests : IDisposable
    {
        /// <summary>
        /// One Game for every test, which both singletons attach to.
        /// </summary>
        static readonly Game game = new Game();

        static readonly DateTime Day = new DateTime(2010, 5, 1);

        /// <summary>
        /// A new folder for each test instance.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "hs-tests-" + Guid.NewGuid());

        public Highscores2Tests()
        {
            // LocalApplicationData, where the storage device keeps its folders, follows this on Linux.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Rank 3 and a false Network flag are fixed. The day is an offset from Day.
        /// </summary>
        static Highscore Entry(string gamertag, int score, string gametype = "Survival", string note = "Solo", int day = 0)
        {
            return new Highscore(Day.AddDays(day), gamertag, gametype, score, 3, note, false);
        }

        static string Tags(Highscore[] list)
        {
            return string.Join(",", list.Select(h => h.Gamertag + h.Score));
        }

        [Fact]
        public void QueriesSortFilterLimitAndKeepOnePerGamertag()
        {
            Storage st = Storage.Attach(game, false);
            st.AddHighscore(Entry("a", 10), false);
            st.AddHighscore(Entry("b", 30, note: "Co-Op", day: 2), false);
            st.AddHighscore(Entry("a", 50, day: 1), false);
            st.AddHighscore(Entry("c", 20), false);
            st.AddHighscore(Entry("a", 40, gametype: "Story"), false);

            // Survival rows sorted by score, highest first, with all of a's rows kept.
            Assert.Equal("a50,b30,c20,a10", Tags(st.QueryHighscores(null, "Survival")));
            // The gamertag filter spans every mode, so Story's a40 is listed.
            Assert.Equal("a50,a40,a10", Tags(st.QueryHighscores("a", null)));
            // The third argument filters by note, and only b's row is Co-Op.
            Assert.Equal("b30", Tags(st.QueryHighscores(null, null, "Co-Op", null, 10)));
            // The date argument keeps the rows from Day+1 on: a50 (day 1) and b30 (day 2).
            Assert.Equal("a50,b30", Tags(st.QueryHighscores(null, "Survival", null, Day.AddDays(1), 10)));
            Assert.Equal("a50,b30", Tags(st.QueryHighscores(null, "Survival", null, null, 2)));
            // The unique query keeps the best row of each gamertag, so a10 drops out.
            Assert.Equal("a50,b30,c20", Tags(st.QueryUniqueHighscores(null, "Survival", null, null, 10)));
            Assert.Equal("a50,b30", Tags(st.QueryUniqueHighscores(null, null, null, null, 2)));
        }

        [Fact]
        public void AddingRaisesRanksAndSavesATableTheNextStorageLoads()
        {
            Storage st = Storage.Attach(game, true);
            // ReselectStorage and one Update let the storage select its device before rows are
            // added.
            Assert.False(st.StartLoading());
            st.ReselectStorage();
            st.Update(new GameTime());

            st.AddHighscore(Entry("a", 50), false);
            st.AddHighscore(Entry("b", 30, gametype: "Story"), false);
            st.AddHighscore(Entry("a", 5, gametype: "Story"), false);
            HighscoreEventArgs found = null;
            int changed = 0, saved = 0;
            // Handlers are added after three rows, so only the fourth add is counted.
            st.NewHighscoreFound += (s, e) => found = e;
            st.HighscoresChanged += (s, e) => changed++;
            st.SaveComplete += (s, e) => saved++;
            Highscore hi = new Highscore(Day, "b", "Survival", 20, 7, "Co-Op", true);
            st.AddHighscore(hi, false);

            Assert.Same(hi, found.Score);
            Assert.False(found.FromNetwork);
            // In Survival, b20 is second after a50. Among b's rows it is second after b30.
            Assert.Equal(2, found.RankInGametype);
            Assert.Equal(2, found.RankInGamertag);
            // One add gives one change and one save.
            Assert.Equal(1, changed);
            Assert.Equal(1, saved);

            // A second Storage on the same game reads the saved file from this test's folder.
            Storage next = Storage.Attach(game, false);
            int loaded = 0;
            next.LoadComplete += (s, e) => loaded++;
            next.ReselectStorage();
            // Loading only happens in Update.
            Assert.Empty(next.QueryHighscores(null, null));
            next.Update(new GameTime());

            Assert.Equal(1, loaded);
            Assert.Equal("a50,b30,b20,a5", Tags(next.QueryHighscores(null, null)));
            Highscore back = next.QueryHighscores("b", "Survival")[0];
            // Date, stored rank, note and network flag come back as saved; the stored rank of 7 is
            // kept.
            Assert.Equal(new object[] { Day, 7, "Co-Op", true }, new object[] { back.Date, back.Rank, back.Note, back.Network });
        }

        [Fact]
        public void NetworkSendsTheTableToAJoinerAndAddsWhatItSendsOnce()
        {
            Storage st = Storage.Attach(game, false);
            st.AddHighscore(Entry("host", 100), false);
            Network nw = Network.Attach(game);
            SessionEstablishedEventArgs established = null;
            GamerEventArgs joined = null, left = null;
            HighscoreEventArgs found = null;
            nw.SessionEstablished += (s, e) => established = e;
            nw.GamerJoined += (s, e) => joined = e;
            nw.GamerLeft += (s, e) => left = e;
            st.NewHighscoreFound += (s, e) => found = e;
            nw.ShareSomeHighscores();
            // One Update sets up the session the game hosts.
            nw.Update(new GameTime());
            Assert.NotNull(established.Session.Host);

            NetworkSession peer = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null).Single());
            LocalNetworkGamer gamer = peer.LocalGamers[0];
            // The Update lets Network see the joiner.
            nw.Update(new GameTime());
            Assert.True(joined.Joined);
            Assert.Equal(gamer.Id, ((NetworkGamer)joined.Gamer).Id);

            PacketReader reader = new PacketReader();
            NetworkGamer from;
            gamer.ReceiveData(reader, out from);
            // A packet is a type byte followed by one marshalled row.
            Assert.Equal(Network.HighscorePacket, reader.ReadByte());
            Highscore sent = new Highscore();
            sent.Marshal(new MarshalReader(reader));
            Assert.Equal("host100", sent.Gamertag + sent.Score);
            // Reading stopped at the end, so the single row made up the whole packet.
            Assert.Equal(reader.Length, reader.Position);

            PacketWriter writer = new PacketWriter();
            Network.WriteHighscore(writer, Entry("peer", 70));
            gamer.SendData(writer, SendDataOptions.ReliableInOrder);
            // The same row is sent twice with the reused writer.
            Network.WriteHighscore(writer, Entry("peer", 70));
            gamer.SendData(writer, SendDataOptions.ReliableInOrder);
            nw.Update(new GameTime());

            Assert.True(found.FromNetwork);
            Assert.Equal(2, found.RankInGametype);
            // The repeated row is added once, and it ranks second after host100.
            Assert.Equal("host100,peer70", Tags(st.QueryHighscores(null, null)));
            Assert.True(st.QueryHighscores("peer", null)[0].Network);

            peer.Dispose();
            nw.Update(new GameTime());
            // Dropping the peer's session is seen as the gamer leaving.
            Assert.False(left.Joined);
        }
    }
}
