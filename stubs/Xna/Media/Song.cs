// Stand-in for part of Microsoft XNA Framework 3.1: the engine only imports this namespace.
namespace Microsoft.Xna.Framework.Media
{
    public class Song { }
}
