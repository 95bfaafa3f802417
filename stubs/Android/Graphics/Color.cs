// Stand-in for Mono.Android: Android.Graphics.Color, an ARGB colour.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color Black => new Color(0, 0, 0, 255);

        /// <summary>
        /// Read-only here, where Mono.Android's Color lets A, R, G and B be set.
        /// </summary>
        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }
    }
}
