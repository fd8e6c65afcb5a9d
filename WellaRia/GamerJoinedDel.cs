using Microsoft.Xna.Framework.Net;

namespace WellaRia
{
    /// <summary>
    /// Told of each gamer that joins the session, with the NetworkPlayer kept in the gamer's Tag.
    /// </summary>
    public delegate void GamerJoinedDel(NetworkPlayer player, NetworkGamer gamer);
}
