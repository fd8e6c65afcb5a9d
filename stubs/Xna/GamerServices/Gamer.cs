// Stand-in for part of Microsoft XNA Framework 3.1: gamers and sign-in. There is no Xbox LIVE: the
// signed-in gamers are those the host signs in with SignIn, one a player index.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public string Gamertag { get; internal set; }
        public object Tag { get; set; }
    }

    public class GamerProfile
    {
        internal GamerProfile() { }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers) : base(gamers) { }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }

        /// <summary>Null for a player not signed in.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return this.FirstOrDefault(g => g.PlayerIndex == index); } }
    }

    public class SignedInGamer : Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(signedIn);

        internal PlayerIndex PlayerIndex { get; private set; }

        /// <summary>Signs a gamer in at this index, in place of any there before (stand-in only).</summary>
        public static SignedInGamer SignIn(PlayerIndex index, string gamertag)
        {
            SignOut(index);
            SignedInGamer gamer = new SignedInGamer { PlayerIndex = index, Gamertag = gamertag };
            signedIn.Add(gamer);
            signedIn.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            return gamer;
        }

        /// <summary>Signs out the gamer at this index, if any (stand-in only).</summary>
        public static void SignOut(PlayerIndex index)
        {
            signedIn.RemoveAll(g => g.PlayerIndex == index);
        }
    }
}
