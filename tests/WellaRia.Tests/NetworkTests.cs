/*
 * Tests the Network base class through GameNetwork, a subclass whose helpers write one int per
 * packet and call each protected send and read method. Machine signs gamers in and out. The
 * networks take their local gamers from whoever is signed in when they create or join a session,
 * so Pair puts host and joiner on separate machines by switching sign-ins between the two steps.
 * Each network made with Net is initialised and kept so that Dispose can tear it down, and
 * sign-ins are cleared before and after each test so sessions do not carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace WellaRia.Tests
{
    /// <summary>Plays the game's concrete network handler: each packet is one int.</summary>
    public class GameNetwork : Network
    {
        public GameNetwork(int latency, float packetLoss) : base(4, 2, latency, packetLoss) { }

        /// <summary>
        /// Every helper sends as the first local gamer.
        /// </summary>
        LocalNetworkGamer Me { get { return LocalGamers[0]; } }

        /// <summary>
        /// Each helper writes its value into the shared packetWriter and then sends. The four
        /// differ in route and option: to all, to one gamer, peer to peer in order, and to the
        /// host.
        /// </summary>
        public void SendToAll(int value) { packetWriter.Write(value); UpdateLocalGamer(Me, SendDataOptions.Reliable); }
        public void SendTo(int value, NetworkGamer to) { packetWriter.Write(value); SendData(Me, SendDataOptions.Reliable, to); }
        public void SendToPeer(int value, NetworkGamer to) { packetWriter.Write(value); SendPeerToPeer(Me, SendDataOptions.InOrder, to); }
        public void SendHost(int value) { packetWriter.Write(value); SendToHost(Me, SendDataOptions.Reliable); }
        public NetworkPacket Read(LocalNetworkGamer gamer) { return ReadIncomingPackets(gamer, null); }
        public bool TimeToSend(ref int frames, int framesBetween) { return IsItTimeToSend(ref frames, framesBetween); }
    }

    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// One fixed 16 ms frame time, passed to every Update.
        /// </summary>
        static readonly GameTime time = new GameTime(TimeSpan.FromMilliseconds(16));
        readonly List<GameNetwork> networks = new List<GameNetwork>();

        public NetworkTests()
        {
            Machine();
        }

        public void Dispose()
        {
            networks.ForEach(n => n.Dispose());
            Machine();
        }

        /// <summary>Signs in the gamers of the machine now playing, from player one on.</summary>
        static void Machine(params string[] gamertags)
        {
            // Everyone is signed out first, so the new gamertags replace the previous machine's
            // gamers instead of joining them.
            foreach (PlayerIndex index in Enum.GetValues<PlayerIndex>())
                SignedInGamer.SignOut(index);
            for (int i = 0; i < gamertags.Length; i++)
                SignedInGamer.SignIn((PlayerIndex)i, gamertags[i]);
        }

        GameNetwork Net(int latency = 0, float packetLoss = 0)
        {
            GameNetwork network = new GameNetwork(latency, packetLoss);
            // Initialize runs before any session call; as the host-leaving test shows, it also
            // clears a previous session-ended flag.
            network.Initialize();
            networks.Add(network);
            return network;
        }

        /// <summary>"Host" creates a system link session and "Joiner" joins it, each on a machine of its own.</summary>
        (GameNetwork, GameNetwork) Pair(int joinerLatency = 0)
        {
            Machine("Host");
            GameNetwork host = Net();
            host.CreateSession(NetworkSessionType.SystemLink, 0, null);
            Machine("Joiner");
            // The joiner carries the latency and a 25% simulated packet loss, which the update
            // test reads back from its session.
            GameNetwork joiner = Net(joinerLatency, 0.25f);
            Assert.True(joiner.JoinSession(NetworkSessionType.SystemLink, null));
            return (host, joiner);
        }

        static string[] Tags<T>(IEnumerable<T> gamers) where T : Gamer
        {
            return gamers.Select(g => g.Gamertag).ToArray();
        }

        [Fact]
        public void SessionsAreCreatedFoundAndJoinedEveryWay()
        {
            Machine("Host", "Second");
            NetworkSessionProperties properties = new NetworkSessionProperties();
            // Property slot 0 is 3, so a search for 4 finds nothing and a search for 3 joins.
            properties[0] = 3;
            GameNetwork host = Net();
            // SystemLink sessions start with host migration off, and PlayerMatch and Ranked
            // sessions with it on. Passing one gamer limits the ranked session's gamers to Second.
            Assert.True(host.CreateSession(NetworkSessionType.SystemLink, 0, properties));
            Assert.False(host.GetSession().AllowHostMigration);
            Assert.Equal(new[] { "Host", "Second" }, Tags(host.LocalGamers));

            GameNetwork match = Net();
            match.BeginCreateSession(NetworkSessionType.PlayerMatch, 0, null, r => match.EndCreateSession(r));
            Assert.True(match.GetSession().AllowHostMigration);
            GameNetwork ranked = Net();
            List<SignedInGamer> second = new List<SignedInGamer> { SignedInGamer.SignedInGamers[PlayerIndex.Two] };
            ranked.EndCreateSession(ranked.BeginCreateSession(NetworkSessionType.Ranked, 0, null, null, second));
            Assert.True(ranked.GetSession().AllowHostMigration);
            Assert.Equal(new[] { "Second" }, Tags(ranked.AllGamers));

            Machine("Joiner");
            NetworkSessionProperties search = new NetworkSessionProperties();
            search[0] = 4;
            GameNetwork joiner = Net();
            Assert.False(joiner.JoinSession(NetworkSessionType.SystemLink, search));
            search[0] = 3;
            Assert.True(joiner.JoinSession(NetworkSessionType.SystemLink, search));
            Assert.Equal(new[] { "Host", "Second", "Joiner" }, Tags(joiner.AllGamers));
            Assert.Equal(3, host.GetAmountOfGamers());

            GameNetwork finder = Net();
            bool started = false;
            // The finder joins the PlayerMatch session, where the current machine's Joiner joins
            // Host and Second.
            finder.BeginFindJoinSession(NetworkSessionType.PlayerMatch, null, r => started = finder.EndFindJoinSession(r));
            Assert.True(started);
            Assert.Equal(new[] { "Host", "Second", "Joiner" }, Tags(finder.AllGamers));

            GameNetwork late = Net();
            // The ranked session is the only match, and joining it adds Joiner to Second.
            AvailableNetworkSessionCollection found = late.EndFindSession(late.BeginFindSession(NetworkSessionType.Ranked, null, null, SignedInGamer.SignedInGamers));
            Assert.Single(found);
            Assert.True(late.EndJoinSession(late.BeginJoinSession(found[0], null)));
            Assert.Equal(new[] { "Second", "Joiner" }, Tags(late.AllGamers));

            // Once the session's networks are disposed, joining the found entry fails and leaves
            // no session.
            ranked.Dispose();
            late.Dispose();
            GameNetwork tooLate = Net();
            Assert.False(tooLate.EndJoinSession(tooLate.BeginJoinSession(found[0], null)));
            Assert.Null(tooLate.GetSession());
        }

        [Fact]
        public void JoinedGamersGetAPlayerAndWithHostMigrationTheHostMoves()
        {
            (GameNetwork host, GameNetwork joiner) = Pair();
            List<string> joined = new List<string>();
            // The host's Update reports each gamer once, the local host first. Each comes with a
            // fresh, inactive player linked both ways, through the player's NetworkGamer and the
            // gamer's Tag.
            host.gamerJoinedDel = (player, gamer) =>
            {
                Assert.Same(player, gamer.Tag);
                Assert.Same(gamer, player.NetworkGamer);
                Assert.False(player.IsActive);
                joined.Add(gamer.Gamertag + (player.IsLocal ? " (local)" : ""));
            };
            host.Update(time);
            Assert.Equal(new[] { "Host (local)", "Joiner" }, joined);

            NetworkGamer newHost = null;
            joiner.hostChangedDel = gamer => newHost = gamer;
            // With migration on, disposing the host hands the host role to the joiner's own local
            // gamer on the joiner's next Update, and the session carries on with that gamer alone.
            host.SetHostMigration(true);
            host.Dispose();
            joiner.Update(time);
            Assert.Same(joiner.LocalGamers[0], newHost);
            Assert.True(newHost.IsHost);
            Assert.False(joiner.HasSessionEnded());
            Assert.Equal(new[] { "Joiner" }, Tags(joiner.AllGamers));
        }

        [Fact]
        public void WithoutHostMigrationTheHostLeavingEndsTheSession()
        {
            (GameNetwork host, GameNetwork joiner) = Pair();
            NetworkSession session = joiner.GetSession();
            bool told = false;
            joiner.sessionEndedDel = () => told = true;
            // Without migration the joiner learns of the end only on its next Update, which
            // disposes the session and clears the host; Initialize then resets the ended flag.
            host.Dispose();

            joiner.Update(time);
            Assert.True(told);
            Assert.True(joiner.HasSessionEnded());
            Assert.True(session.IsDisposed);
            Assert.Null(joiner.GetSession());
            Assert.Null(joiner.Host);
            joiner.Initialize();
            Assert.False(joiner.HasSessionEnded());
        }

        [Fact]
        public void UpdateKeepsTheSimulatedConditionsAndTheSessionShowsItsGamers()
        {
            (GameNetwork host, GameNetwork joiner) = Pair(100);
            // The latency and loss are applied to the session during Update.
            joiner.Update(time);
            Assert.Equal(TimeSpan.FromMilliseconds(100), joiner.GetSession().SimulatedLatency);
            Assert.Equal(0.25f, joiner.GetSession().SimulatedPacketLoss);

            Assert.Equal(new[] { "Joiner" }, Tags(joiner.LocalGamers));
            Assert.Equal(new[] { "Host" }, Tags(joiner.RemoteGamers));
            Assert.Equal(new[] { "Host", "Joiner" }, Tags(joiner.AllGamers));
            Assert.Same(joiner.RemoteGamers[0], joiner.Host);
            Assert.Same(host.SessionProperties, joiner.SessionProperties);
            Assert.Equal(2, joiner.GetAmountOfGamers());
            // Both networks see one session, so flags set by the joiner show on the host's side.
            joiner.SetHostMigration(true);
            joiner.SetJoinInProgress(true);
            Assert.True(host.GetSession().AllowHostMigration);
            Assert.True(host.GetSession().AllowJoinInProgress);
            // IsHostOnSameMachine compares the given machine with the host's: the host's own
            // machine matches and the joiner's does not.
            Assert.True(joiner.IsHostOnSameMachine(joiner.Host.Machine));
            Assert.False(joiner.IsHostOnSameMachine(joiner.LocalGamers[0].Machine));

            // Leaving clears the joiner's session and gamer list and removes the joiner from the
            // host's gamers.
            joiner.Dispose();
            Assert.Null(joiner.GetSession());
            Assert.Null(joiner.AllGamers);
            Assert.Equal(new[] { "Host" }, Tags(host.AllGamers));
        }

        [Fact]
        public void PacketsGoBothWaysThroughEachSendHelperWithTheLatencyEstimate()
        {
            (GameNetwork host, GameNetwork joiner) = Pair(100);
            joiner.Update(time);
            // Packet latency is the simulated 100 ms plus half the 60 ms round trip: 100 + 30 =
            // 130.
            joiner.Host.RoundtripTime = TimeSpan.FromMilliseconds(60);
            LocalNetworkGamer hostGamer = host.LocalGamers[0], joinerGamer = joiner.LocalGamers[0];

            host.SendToAll(1);
            host.SendTo(2, host.RemoteGamers[0]);
            host.SendToPeer(3, host.RemoteGamers[0]);
            // Packets are read in the order sent, one per Read, each from the host.
            foreach (int value in new[] { 1, 2, 3 })
            {
                NetworkPacket packet = joiner.Read(joinerGamer);
                Assert.Same(joiner.Host, packet.sender);
                Assert.Equal(value, packet.reader.ReadInt32());
                Assert.Equal(TimeSpan.FromMilliseconds(130), packet.latency);
            }

            joiner.SendToAll(4);
            joiner.SendTo(5, joiner.Host);
            joiner.SendToPeer(6, joiner.Host);
            joiner.SendHost(7);
            foreach (int value in new[] { 4, 5, 6, 7 })
            {
                NetworkPacket packet = host.Read(hostGamer);
                Assert.Same(host.RemoteGamers[0], packet.sender);
                Assert.Equal(value, packet.reader.ReadInt32());
            }
        }

        [Fact]
        public void APacketReachesOnlyItsRecipientAndBadReadsThrow()
        {
            (GameNetwork host, GameNetwork joiner) = Pair();
            Machine("Third");
            GameNetwork third = Net();
            Assert.True(third.JoinSession(NetworkSessionType.SystemLink, null));

            // With gamers ordered Host, Joiner, Third, index 1 is Joiner. The host finds nothing
            // addressed to it, so its Read throws, while the joiner reads the 8.
            third.SendTo(8, third.AllGamers[1]);
            Assert.Equal("The sender data hasn't been recieved", Assert.Throws<Exception>(() => host.Read(host.LocalGamers[0])).Message);
            NetworkPacket packet = joiner.Read(joiner.LocalGamers[0]);
            Assert.Equal("Third", packet.sender.Gamertag);
            Assert.Equal(8, packet.reader.ReadInt32());

            // A null gamer throws, and so does reading a packet the host sent to itself.
            Assert.Equal("Parameter gamer cannot be null", Assert.Throws<Exception>(() => host.Read(null)).Message);
            host.SendHost(9);
            Assert.Equal("Shouldn't be sending data to local person", Assert.Throws<Exception>(() => host.Read(host.LocalGamers[0])).Message);
        }

        [Fact]
        public void ItIsTimeToSendOnceEveryGivenFrames()
        {
            GameNetwork network = Net();
            int frames = 0;
            // With a gap of 3, every third call returns true; gaps of 0 and 1 return true on every
            // call.
            bool[] sends = Enumerable.Range(0, 6).Select(i => network.TimeToSend(ref frames, 3)).ToArray();
            Assert.Equal(new[] { false, false, true, false, false, true }, sends);
            Assert.True(network.TimeToSend(ref frames, 0));
            Assert.True(network.TimeToSend(ref frames, 1));
        }

        [Fact]
        public void APlayerResetsItsLobbyDataAndFindsItsSignedInGamer()
        {
            NetworkPlayer player = new NetworkPlayer();
            player.IsActive = player.IsReady = player.IsMachineHost = player.HasStartedGame = true;
            player.IsSignedInActive = player.IsProfileActive = true;
            player.IsLocal = false;
            player.CharacterChoice = 2;
            player.LevelChoice = 3;
            player.Colour = Color.Red;
            // The reset clears the lobby flags, makes the player local and sets character 0 and
            // white. It keeps the machine-host flag, the started-game flag and the level choice.
            player.ResetLobbyData();
            Assert.False(player.IsActive || player.IsReady || player.IsSignedInActive || player.IsProfileActive);
            Assert.True(player.IsLocal);
            Assert.Equal(0, player.CharacterChoice);
            Assert.Equal(Color.White, player.Colour);
            Assert.True(player.IsMachineHost && player.HasStartedGame);
            Assert.Equal(3, player.LevelChoice);

            player.SignInGuideActive = true;
            Assert.True(player.SignInGuideActive);

            Input input = new Input(PlayerIndex.Two);
            player.SetInput(input);
            // The gamer comes from the input's player index: none before anyone signs in, then
            // Second at player two.
            Assert.Null(player.GetSignedInGamer());
            Machine("First", "Second");
            Assert.Equal("Second", player.GetSignedInGamer().Gamertag);

            object avatar = new object();
            player.SetPlayer(avatar);
            Assert.Same(avatar, player.GetPlayer());
            // CleanUp drops the player object but keeps the input.
            player.CleanUp();
            Assert.Null(player.GetPlayer());
            Assert.Same(input, player.GetInput());
        }
    }
}
