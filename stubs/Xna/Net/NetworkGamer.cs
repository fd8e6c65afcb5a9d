// Stand-in for part of Microsoft XNA Framework 3.1: the gamers of a network session, as one machine
// sees them. A packet sent is queued at once for each recipient's machine, with its sender.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkMachine
    {
        internal NetworkMachine(IList<NetworkGamer> gamers) { Gamers = new GamerCollection<NetworkGamer>(gamers); }

        public GamerCollection<NetworkGamer> Gamers { get; private set; }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, int id, string gamertag)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
        }

        internal NetworkSession Session { get; private set; }

        /// <summary>The same gamer has the same id on every machine.</summary>
        internal int Id { get; private set; }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return Session.Host == this; } }
        public NetworkMachine Machine { get; internal set; }

        /// <summary>Kept as the host sets it (settable in the stand-in only).</summary>
        public TimeSpan RoundtripTime { get; set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<int, byte[]>> received = new Queue<KeyValuePair<int, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, int id, string gamertag) : base(session, id, gamertag) { }

        /// <summary>Sends to every other gamer in the session.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            SendData(data, options, null);
        }

        /// <summary>A null recipient sends to every other gamer in the session.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            byte[] bytes = data.TakeData();
            foreach (NetworkSession machine in Session.Machines)
                foreach (LocalNetworkGamer gamer in machine.LocalGamers)
                    if (recipient == null ? gamer.Id != Id : gamer.Id == recipient.Id)
                        gamer.received.Enqueue(new KeyValuePair<int, byte[]>(Id, bytes));
        }

        /// <summary>Reads the oldest packet into data; with none waiting, the sender is null and 0 is returned.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            sender = null;
            if (received.Count == 0)
                return 0;
            KeyValuePair<int, byte[]> packet = received.Dequeue();
            data.Fill(packet.Value);
            sender = Session.FindGamer(packet.Key);
            return packet.Value.Length;
        }
    }
}
