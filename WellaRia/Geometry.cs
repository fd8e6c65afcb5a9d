using Microsoft.Xna.Framework;

namespace WellaRia
{
    public static class Geometry
    {
        /// <summary>
        /// Unit vector pointing from one point to another.
        /// </summary>
        public static Vector3 GetDirection(Vector3 from, Vector3 to)
        {
            return Vector3.Normalize(to - from);
        }
    }
}
