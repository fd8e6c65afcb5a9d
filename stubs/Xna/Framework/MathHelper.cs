// Stand-in for part of Microsoft XNA Framework 3.1: MathHelper, Color and Rectangle.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver4 = (float)(Math.PI / 4);

        public static float ToRadians(float degrees) { return degrees * (float)(Math.PI / 180.0); }
        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
    }

    /// <summary>An 8-bit-per-channel RGBA colour.</summary>
    public struct Color
    {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(Vector4 v) : this(FromUnit(v.X), FromUnit(v.Y), FromUnit(v.Z), FromUnit(v.W)) { }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }

        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        static byte FromUnit(float f) { return (byte)Math.Round(MathHelper.Clamp(f, 0, 1) * 255); }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Color c && this == c; }
        public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Rectangle r && this == r; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Width, Height); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
    }
}
