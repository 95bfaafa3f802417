// Stand-in for Mono.Android: Android.Media.ExifInterface, reading the orientation tag through SkiaSharp.
using SkiaSharp;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly int? _orientation;

        public ExifInterface(string filename)
        {
            using var codec = SKCodec.Create(filename);
            if (codec != null)
            {
                _orientation = (int)codec.EncodedOrigin;
            }
        }

        /// <summary>
        /// Only the orientation tag is read; any tag the file doesn't hold gives the default.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) =>
            tag == TagOrientation && _orientation.HasValue ? _orientation.Value : defaultValue;
    }

    public enum Orientation
    {
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8,
    }
}
