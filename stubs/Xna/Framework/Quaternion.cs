// Stand-in for part of Microsoft XNA Framework 3.1: the rotation quaternion, as far as blending bone
// poses needs it; System.Numerics.Quaternion does the work.
namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X, Y, Z, W;

        internal Quaternion(System.Numerics.Quaternion q) { X = q.X; Y = q.Y; Z = q.Z; W = q.W; }

        internal System.Numerics.Quaternion Numerics { get { return new System.Numerics.Quaternion(X, Y, Z, W); } }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float amount)
        {
            return new Quaternion(System.Numerics.Quaternion.Slerp(a.Numerics, b.Numerics, amount));
        }
    }
}
