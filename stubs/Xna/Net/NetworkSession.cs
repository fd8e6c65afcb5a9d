// Stand-in for part of Microsoft XNA Framework 3.1: network sessions. There are no sockets: every
// session lives in this process. The creator and each joiner (each "machine") has a NetworkSession
// object of its own, with gamer objects of its own, as another machine would see the session. Its
// local gamers are the signed-in gamers the create or find call names (or the first ones signed in).
// GamerJoined, HostChanged and SessionEnded are queued and raised by Update, as the real session
// raises them during Update. The host leaving ends the session, or with host migration moves the host
// to the first gamer of the machine that joined earliest. The Begin calls do their work at once and run
// the callback before they return. Simulated latency and packet loss are kept as set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// XNA also has a Local session type, which this stub lacks.
    /// </summary>
    public enum NetworkSessionType { SystemLink, PlayerMatch, Ranked }

    /// <summary>
    /// XNA also ends sessions for ClientSignedOut, RemovedByHost and Disconnected. This stub
    /// reports every end as HostEndedSession.
    /// </summary>
    public enum NetworkSessionEndReason { HostEndedSession }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        /// <summary>True when every property the search sets has the same value here.</summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            return search == null || Enumerable.Range(0, values.Length).All(i => search[i] == null || search[i] == values[i]);
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; private set; }
    }

    public class HostChangedEventArgs : EventArgs
    {
        internal HostChangedEventArgs(NetworkGamer newHost) { NewHost = newHost; }

        public NetworkGamer NewHost { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>One session as all its machines share it.</summary>
    internal class SharedSession
    {
        internal static readonly List<SharedSession> Open = new List<SharedSession>();

        internal NetworkSessionType Type;
        internal NetworkSessionProperties Properties;
        internal readonly List<NetworkSession> Machines = new List<NetworkSession>();
        internal int HostId;
        internal int NextId;
        internal bool AllowHostMigration;
        internal bool AllowJoinInProgress;
    }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(SharedSession session, List<SignedInGamer> localGamers)
        {
            Session = session;
            LocalGamers = localGamers;
        }

        internal SharedSession Session { get; private set; }

        /// <summary>The gamers of the find, who join.</summary>
        internal List<SignedInGamer> LocalGamers { get; private set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        public void Dispose() { }
    }

    public class NetworkSession : IDisposable
    {
        readonly SharedSession shared;
        readonly List<NetworkGamer> all = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> local = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> remote = new List<NetworkGamer>();
        readonly List<Action> events = new List<Action>();

        NetworkSession(SharedSession shared, IEnumerable<SignedInGamer> localGamers)
        {
            this.shared = shared;
            AllGamers = new GamerCollection<NetworkGamer>(all);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(local);
            RemoteGamers = new GamerCollection<NetworkGamer>(remote);

            foreach (NetworkSession machine in shared.Machines)
                AddMachine(machine.local.ConvertAll(g => new NetworkGamer(this, g.Id, g.Gamertag)));
            List<NetworkGamer> mine = localGamers.Select(g => (NetworkGamer)new LocalNetworkGamer(this, shared.NextId++, g.Gamertag)).ToList();
            foreach (NetworkSession machine in shared.Machines)
                machine.AddMachine(mine.ConvertAll(g => new NetworkGamer(machine, g.Id, g.Gamertag)));
            AddMachine(mine);
            shared.Machines.Add(this);
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<HostChangedEventArgs> HostChanged;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public NetworkGamer Host { get { return FindGamer(shared.HostId); } }
        public NetworkSessionProperties SessionProperties { get { return shared.Properties; } }
        public TimeSpan SimulatedLatency { get; set; }
        public float SimulatedPacketLoss { get; set; }
        public bool IsDisposed { get; private set; }

        public bool AllowHostMigration
        {
            get { return shared.AllowHostMigration; }
            set { shared.AllowHostMigration = value; }
        }

        public bool AllowJoinInProgress
        {
            get { return shared.AllowJoinInProgress; }
            set { shared.AllowJoinInProgress = value; }
        }

        internal List<NetworkSession> Machines { get { return shared.Machines; } }

        internal NetworkGamer FindGamer(int id)
        {
            return all.FirstOrDefault(g => g.Id == id);
        }

        void AddMachine(List<NetworkGamer> gamers)
        {
            NetworkMachine machine = new NetworkMachine(gamers);
            foreach (NetworkGamer gamer in gamers)
            {
                gamer.Machine = machine;
                all.Add(gamer);
                if (gamer.IsLocal)
                    local.Add((LocalNetworkGamer)gamer);
                else
                    remote.Add(gamer);
                events.Add(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer)); });
            }
        }

        /// <summary>Raises the events queued since the last update, stopping if a handler disposes the session.</summary>
        public void Update()
        {
            while (events.Count > 0 && !IsDisposed)
            {
                Action raise = events[0];
                events.RemoveAt(0);
                raise();
            }
        }

        /// <summary>Leaves the session: the other machines lose this one's gamers, and see the host change or the session end.</summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            bool wasHost = local.Any(g => g.Id == shared.HostId);
            shared.Machines.Remove(this);
            foreach (NetworkSession machine in shared.Machines)
            {
                // Gamers dropping out raise no event here. XNA raises GamerLeft on each remaining
                // machine for every gamer that leaves.
                machine.all.RemoveAll(g => local.Any(l => l.Id == g.Id));
                machine.remote.RemoveAll(g => local.Any(l => l.Id == g.Id));
            }
            if (shared.Machines.Count == 0 || wasHost && !shared.AllowHostMigration)
            {
                SharedSession.Open.Remove(shared);
                foreach (NetworkSession machine in shared.Machines)
                    machine.events.Add(() => { if (machine.SessionEnded != null) machine.SessionEnded(machine, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession)); });
            }
            else if (wasHost)
            {
                shared.HostId = shared.Machines[0].local[0].Id;
                foreach (NetworkSession machine in shared.Machines)
                    machine.events.Add(() => { if (machine.HostChanged != null) machine.HostChanged(machine, new HostChangedEventArgs(machine.Host)); });
            }
        }

        static IEnumerable<SignedInGamer> FirstSignedIn(int maxLocalGamers)
        {
            return SignedInGamer.SignedInGamers.Take(maxLocalGamers).ToList();
        }

        static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties sessionProperties)
        {
            SharedSession shared = new SharedSession { Type = sessionType, Properties = sessionProperties ?? new NetworkSessionProperties() };
            SharedSession.Open.Add(shared);
            return new NetworkSession(shared, localGamers);
        }

        /// <summary>
        /// maxGamers and privateGamerSlots are ignored in this stub, so any number of gamers can
        /// join. XNA caps the session at maxGamers and holds private slots for invited gamers.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            return Create(sessionType, FirstSignedIn(maxLocalGamers), sessionProperties);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Create(sessionType, FirstSignedIn(maxLocalGamers), sessionProperties), callback, asyncState);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Create(sessionType, localGamers, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<SignedInGamer> gamers = localGamers.ToList();
            return new AvailableNetworkSessionCollection(SharedSession.Open
                .Where(s => s.Type == sessionType && s.Properties.Matches(searchProperties))
                .Select(s => new AvailableNetworkSession(s, gamers)).ToList());
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return Find(sessionType, FirstSignedIn(maxLocalGamers), searchProperties);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Find(sessionType, FirstSignedIn(maxLocalGamers), searchProperties), callback, asyncState);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Find(sessionType, localGamers, searchProperties), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>Fails once the session has ended.</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            // The only check here is that the session is still open. XNA also refuses a full
            // session, and one already playing while AllowJoinInProgress is false, by throwing
            // NetworkSessionJoinException.
            if (!SharedSession.Open.Contains(availableSession.Session))
                throw new InvalidOperationException("The session has ended.");
            return new NetworkSession(availableSession.Session, availableSession.LocalGamers);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(asyncState);
            try
            {
                source.SetResult(work());
            }
            catch (Exception e)
            {
                source.SetException(e);
            }
            if (callback != null)
                callback(source.Task);
            return source.Task;
        }

        /// <summary>Returns what the Begin call made, or throws what it threw.</summary>
        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }
    }
}
