using System;
using Microsoft.Xna.Framework.Net;

namespace WellaRia
{
    /// <summary>
    /// One packet read by Network.ReadIncomingPackets: who sent it, the reader holding its data and
    /// the estimated one-way delay.
    /// </summary>
    public struct NetworkPacket
    {
        public NetworkGamer sender;
        public PacketReader reader;
        public TimeSpan latency;
    }
}
