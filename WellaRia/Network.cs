/*
 * Wraps an XNA NetworkSession for subclasses: it creates, finds or joins sessions either
 * synchronously or through Begin/End pairs, hooks the session's joined, host-changed and ended
 * events, and forwards them to optional delegates. Initialize has to run before the send and read
 * helpers, because it creates the writers and the reader they use. Each frame Update pumps the
 * session and then reapplies the simulated latency and packet loss. The networkSession field is
 * the shared state: the ended handler and Dispose both dispose it and set it to null, and the
 * accessor properties return null while it is absent, though several methods dereference it
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace WellaRia
{
    public abstract class Network : INetwork
    {
        public bool Lock;
        /// <summary>
        /// Simulated delay in milliseconds, applied to the session after every update.
        /// </summary>
        int latency;
        /// <summary>
        /// Passed unchanged to SimulatedPacketLoss after every update.
        /// </summary>
        float packetLoss;

        /// <summary>
        /// Limits used when creating or finding sessions; set only by the constructor.
        /// </summary>
        int maxGamers = 0;
        int maxLocalGamers = 0;

        /// <summary>
        /// Null until a create or join completes, and set back to null by Dispose or when the
        /// session ends.
        /// </summary>
        protected NetworkSession networkSession = null;
        protected PacketWriter packetWriter = null;
        /// <summary>
        /// One reader shared by every read, so the reader inside a returned packet is overwritten
        /// by the next read.
        /// </summary>
        protected PacketReader packetReader = null;
        protected PacketWriter serverPacketWriter = null;

        /// <summary>
        /// Set by the ended handler, cleared by Initialize, and read through HasSessionEnded.
        /// </summary>
        bool sessionEnded = false;

        /// <summary>
        /// Optional callbacks raised from the session event handlers; each is skipped when it is
        /// null.
        /// </summary>
        public GamerJoinedDel gamerJoinedDel;
        public HostChangedDel hostChangedDel;
        public SessionEndedDel sessionEndedDel;

        /// <summary>
        /// Access the Hosting Player of the session
        /// </summary>
        public NetworkGamer Host
        {
            // This getter and the others below return null instead of throwing when there is no
            // session.
            get
            {
                if (networkSession != null)
                    return networkSession.Host;
                return null;
            }
        }
        /// <summary>
        /// Access the local gamers of this session
        /// </summary>
        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get
            {
                if (networkSession != null)
                    return networkSession.LocalGamers;
                return null;
            }
        }
        /// <summary>
        /// Access the remote gamers in this session.
        /// </summary>
        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get
            {
                if (networkSession != null)
                    return networkSession.RemoteGamers;
                return null;
            }
        }
        /// <summary>
        /// Access the gamers in this session.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get
            {
                if (networkSession != null)
                    return networkSession.AllGamers;
                return null;
            }
        }
        public NetworkSessionProperties SessionProperties
        {
            get
            {
                if (networkSession != null)
                    return networkSession.SessionProperties;
                return null;
            }
        }

        /// <summary>
        /// Only stores the settings; no session or packet objects exist until Initialize and a
        /// create or join call.
        /// </summary>
        public Network(int theMaxGamers, int theMaxLocalGamers, int latency, float packetLoss)
        {
            this.maxGamers = theMaxGamers;
            this.maxLocalGamers = theMaxLocalGamers;

            this.latency = latency;
            this.packetLoss = packetLoss;
            
        }

        /// <summary>
        /// Clearing sessionEnded here lets the object start another session after an earlier one
        /// ended.
        /// </summary>
        public override void Initialize()
        {
            packetWriter = new PacketWriter();
            serverPacketWriter = new PacketWriter();
            packetReader = new PacketReader();
            sessionEnded = false;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateNetworkSession(gameTime);
        }

        /// <summary>
        /// Disposes any live session before dropping the writer and reader, so Initialize is needed
        /// again before the send or read helpers are used.
        /// </summary>
        public override void Dispose()
        {
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }

            packetWriter = null;
            packetReader = null;

            
        }



        /// <summary>
        /// Always returns true; a failure inside NetworkSession.Create propagates to the caller.
        /// Unlike EndCreateSession, this path leaves host migration unchanged.
        /// </summary>
        public bool CreateSession(NetworkSessionType sessionType, int privateSlots, NetworkSessionProperties properties)
        {


            networkSession = NetworkSession.Create(sessionType, maxLocalGamers, maxGamers, privateSlots, properties);

            // The events are hooked only after assignment because HookSessionEvents subscribes on
            // networkSession.
            HookSessionEvents();

            return true;

        }
        //Creates a session. This method seems to be glitchy. If you have someone join asyncrounusly 
        //after this session has been created, it will only show that the host has joined and not you
        public IAsyncResult BeginCreateSession(NetworkSessionType sessionType, int privateSlots, NetworkSessionProperties properties, AsyncCallback callback)
        {
            // The session is stored only when EndCreateSession is later called with the returned
            // result.
            return NetworkSession.BeginCreate(sessionType, maxLocalGamers, maxGamers, privateSlots, properties, callback, null);
        }
        //Creates a session. This method is the same as the above one. But instead you declare which player is 
        //managing the session. If you use the previous method to join, it keeps the same error. Using this method is the
        //soultion
        public IAsyncResult BeginCreateSession(NetworkSessionType sessionType, int privateSlots, NetworkSessionProperties properties, AsyncCallback callback, List<SignedInGamer> gamer)
        {
            // Passes the given signed-in gamers in place of the local gamer count, so those
            // profiles become the session's local gamers.
            return NetworkSession.BeginCreate(sessionType, gamer, maxGamers, privateSlots, properties, callback, null);
        }


        public virtual void EndCreateSession(IAsyncResult result)
        {

            networkSession = NetworkSession.EndCreate(result);
            // Host migration is enabled before the events are hooked, so this path always allows
            // another machine to take over as host.
            SetHostMigration(true);
            HookSessionEvents();
        }

        public bool JoinSession(NetworkSessionType sessionType, NetworkSessionProperties properties)
        {

            // The found collection is disposed when the block exits, after Join has used its first
            // entry.
            using (AvailableNetworkSessionCollection availableSessions = NetworkSession.Find(sessionType, maxLocalGamers, properties))
            {

                // With nothing found the method returns false and networkSession keeps its
                // previous value.
                if (availableSessions.Count == 0)
                {
                    Console.WriteLine("No sessions found");
                    return false;
                }



                // The first listed session is joined; no choice is made when several are found.
                networkSession = NetworkSession.Join(availableSessions[0]);

                HookSessionEvents();
                return true;
            }
        }

        public IAsyncResult BeginJoinSession(AvailableNetworkSession session, AsyncCallback callback)
        {
            // The callback receives the result; EndJoinedSession or EndJoinSession must then be
            // called to obtain the session.
            return NetworkSession.BeginJoin(session, callback, null);
        }

        /// <summary>
        /// An exception from EndJoin propagates from this variant. EndFindJoinSession uses it as
        /// its join callback.
        /// </summary>
        public void EndJoinedSession(IAsyncResult result)
        {
            networkSession = NetworkSession.EndJoin(result);


            HookSessionEvents();
        }
        //Finishes joining a session. This is used by end Players.
        public bool EndJoinSession(IAsyncResult result)
        {
            // Any exception from EndJoin or from hooking is caught and reported as false; if
            // EndJoin itself threw, networkSession keeps its previous value.
            try
            {
                networkSession = NetworkSession.EndJoin(result);
                HookSessionEvents();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }


        //used to search for a session and join a game. This is used by end players.
        public IAsyncResult BeginFindJoinSession(NetworkSessionType sessionType, NetworkSessionProperties properties, AsyncCallback callback)
        {
            // Pairs with EndFindJoinSession, which starts the join itself.
            return NetworkSession.BeginFind(sessionType, maxLocalGamers, properties, callback, null);
        }
        public virtual bool EndFindJoinSession(IAsyncResult result)
        {


            // The collection is left undisposed here, and the join started below uses its first
            // entry.
            AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(result);

            if (availableSessions.Count == 0)
            {
                Console.WriteLine("No sessions found");
                return false;
            }

            // True only means the join has started; networkSession is assigned later in
            // EndJoinedSession.
            BeginJoinSession(availableSessions[0], new AsyncCallback(EndJoinedSession));

            return true;
        }
        public IAsyncResult BeginFindSession(NetworkSessionType sessionType, NetworkSessionProperties properties, AsyncCallback callback, IEnumerable<SignedInGamer> players)
        {
            // The given signed-in profiles are the local gamers that search.
            return NetworkSession.BeginFind(sessionType, players, properties, callback, null);
        }

        public AvailableNetworkSessionCollection EndFindSession(IAsyncResult result)
        {
            return NetworkSession.EndFind(result);
        }

        /// <summary>
        /// Needs networkSession to be assigned already; calling it twice for one session subscribes
        /// each handler twice.
        /// </summary>
        protected void HookSessionEvents()
        {
            networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoinedEventHandler);
            networkSession.HostChanged += new EventHandler<HostChangedEventArgs>(HostChangedEventHandler);
            networkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(SessionEndedEventHandler);
        }


        /// <summary>
        /// Wraps each joining gamer, local or remote, in a NetworkPlayer kept in the gamer's Tag,
        /// so later code can get it back from the gamer. The player starts inactive.
        /// </summary>
        public void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            NetworkPlayer player = new NetworkPlayer(e.Gamer);

            player.IsActive = false;
            player.IsLocal = e.Gamer.IsLocal;
            e.Gamer.Tag = player;

            if (gamerJoinedDel != null)
            {
                gamerJoinedDel(player, e.Gamer);
            }

        }

        public void HostChangedEventHandler(object sender, HostChangedEventArgs e)
        {
            NetworkSession session = (NetworkSession)sender;

            // The new host is read from the session that raised the event, and e.NewHost is then
            // passed on to the delegate.
            Console.WriteLine(session.Host.Gamertag + " is now the Host");

            if (hostChangedDel != null)
            {
                hostChangedDel(e.NewHost);
            }
        }

        /// <summary>
        /// Disposes and clears the session from inside its own event, sets the ended flag, then
        /// notifies the delegate.
        /// </summary>
        public void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            Console.WriteLine(e.EndReason.ToString());
            networkSession.Dispose();
            networkSession = null;
            sessionEnded = true;

            if (sessionEndedDel != null)
            {
                sessionEndedDel();
            }
        }

        public bool HasSessionEnded()
        {
            return sessionEnded;
        }

        protected void UpdateNetworkSession(GameTime gameTime)
        {
            if (networkSession == null)
                return;
            // The second null check is needed because Update raises session events, and the
            // SessionEnded handler sets networkSession to null during this call.
            networkSession.Update();
            if (networkSession == null)
                return;

            // Reapplied after every update, so a newly created or joined session picks up the
            // values on its next frame; for example, latency 100 becomes a 100 ms delay.
            networkSession.SimulatedLatency = TimeSpan.FromMilliseconds(this.latency);
            networkSession.SimulatedPacketLoss = this.packetLoss;

        }

        protected void UpdateLocalGamer(LocalNetworkGamer gamer, SendDataOptions option)
        {
            // Sends the contents of packetWriter, filled by the caller beforehand, to the gamers
            // in the session.
            gamer.SendData(packetWriter, option);
        }

        /// <summary>
        /// Reads one waiting packet for this local gamer into the shared packetReader; nothing here
        /// checks that data is waiting.
        /// </summary>
        protected NetworkPacket ReadIncomingPackets(LocalNetworkGamer gamer, GameTime gameTime)
        {
            if (gamer == null)
                throw new Exception("Parameter gamer cannot be null");

            NetworkGamer sender;

            gamer.ReceiveData(packetReader, out sender);

            if (sender == null)
                throw new Exception("The sender data hasn't been recieved");


            // NetworkPacket must be a struct, since its fields are assigned without new.
            NetworkPacket packet;

            packet.sender = sender;
            packet.reader = packetReader;
            // A packet from a local sender throws, and only after it has already been read.
            if (sender.IsLocal)
                throw new Exception("Shouldn't be sending data to local person");
            // The estimate is the simulated delay plus half the sender's round trip; for example,
            // 100 ms simulated and a 60 ms round trip give 130 ms.
            packet.latency = networkSession.SimulatedLatency + TimeSpan.FromTicks(sender.RoundtripTime.Ticks / 2);

            return packet;
        }
        /// <summary>
        /// Counts one frame and returns true every framesBetweenPackets calls, resetting the
        /// counter when it does. With 3 and a counter at 0, the calls return false, false, true. A
        /// value of 1 or less returns true every time.
        /// </summary>
        protected bool IsItTimeToSend(ref int framesSinceLastSend, int framesBetweenPackets)
        {
            framesSinceLastSend++;
            if (framesSinceLastSend >= framesBetweenPackets)
            {
                framesSinceLastSend = 0;
                return true;
            }
            return false;
        }
        /// <summary>
        /// This method and SendPeerToPeer are identical; both send the writer's contents to a
        /// single recipient.
        /// </summary>
        protected void SendData(LocalNetworkGamer gamer, SendDataOptions option, NetworkGamer recipient)
        {
            gamer.SendData(packetWriter, option, recipient);
        }

        protected void SendPeerToPeer(LocalNetworkGamer gamer, SendDataOptions option, NetworkGamer recipient)
        {
            gamer.SendData(packetWriter, option, recipient);
        }

        protected void SendToHost(LocalNetworkGamer gamer, SendDataOptions option)
        {
            // Throws if there is no session, because networkSession is dereferenced without a
            // check.
            gamer.SendData(packetWriter, option, networkSession.Host);
        }

        public NetworkSession GetSession()
        {
            return networkSession;
        }

        public int GetAmountOfGamers()
        {
            // Counts every gamer, local and remote; throws when there is no session.
            return networkSession.AllGamers.Count;
        }

        //All allowTrue means that if the host disconnects, another player will take control
        public void SetHostMigration(bool allow)
        {
            // Needs a live session; networkSession is dereferenced without a check.
            networkSession.AllowHostMigration = allow; 
        }

        public void SetJoinInProgress(bool allow)
        {
            // Also needs a live session, for the same reason.
            networkSession.AllowJoinInProgress = allow;
        }

        //check to see if the host is on the same machine
        public bool IsHostOnSameMachine(NetworkMachine machine)
        {
            // The machine counts as hosting if any of its gamers is the host; a machine with no
            // gamers gives false.
            for (int i = 0; i < machine.Gamers.Count; i++)
                if (machine.Gamers[i].IsHost)
                    return true;
            return false;
        }
    }
}
