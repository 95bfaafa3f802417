// Stand-in for Mono.Android: Android.Graphics Bitmap, BitmapFactory and Matrix, handing the pixel work to SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        private readonly SKBitmap _pixels;

        internal Bitmap(SKBitmap pixels)
        {
            _pixels = pixels;
        }

        public int Width => _pixels.Width;

        public int Height => _pixels.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var data = _pixels.Encode(format.Format, quality);
            if (data == null)
            {
                return false;
            }

            data.SaveTo(stream);
            return true;
        }

        /// <summary>
        /// The (x, y, width, height) part of the source, transformed by the matrix; as on Android,
        /// the result is the size of the transformed bounds, moved to start at (0, 0).
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Value.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)System.Math.Round(bounds.Width), (int)System.Math.Round(bounds.Height));
            using var canvas = new SKCanvas(result);
            using var image = SKImage.FromBitmap(source._pixels);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(m.Value);
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            canvas.DrawImage(image, SKRect.Create(x, y, width, height), SKRect.Create(width, height), sampling);
            return new Bitmap(result);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            internal SKEncodedImageFormat Format { get; }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The file's pixels as stored, without applying its EXIF orientation; null when it doesn't decode.
        /// </summary>
        public static Bitmap DecodeFile(string pathName)
        {
            var pixels = File.Exists(pathName) ? SKBitmap.Decode(pathName) : null;
            return pixels == null ? null : new Bitmap(pixels);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        public bool PostScale(float sx, float sy)
        {
            Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }

        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
