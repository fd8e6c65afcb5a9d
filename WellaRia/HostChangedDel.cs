using Microsoft.Xna.Framework.Net;

namespace WellaRia
{
    /// <summary>
    /// Told of the session's new host.
    /// </summary>
    public delegate void HostChangedDel(NetworkGamer newHost);
}
