// Stand-in for part of Microsoft XNA Framework 3.1: the engine only imports this namespace.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public interface IPackedVector { }
}
