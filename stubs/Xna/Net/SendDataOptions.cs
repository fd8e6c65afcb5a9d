// Stand-in for part of Microsoft XNA Framework 3.1: how a packet is sent.
namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder, Chat }
}
