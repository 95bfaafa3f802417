/*
 * Produces JPEG bytes for an image addressed by a Uri string, scaled and turned upright. The
 * string is resolved to a file path with GetPathFromUri, the file is decoded, and its EXIF
 * orientation is read. The scale and the rotation go into one matrix, which is used to build a new
 * bitmap that is compressed at the given quality. An unresolvable path or an undecodable file
 * returns an empty array.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Serilog;
using VelriVik.Mobile.Common.Platforms.Android.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Services.Media;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Common.Platforms.Android.Services.Media.ImageResizeService))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Services.Media
{
    public class ImageResizeService : IImageResizeService
    {
        public byte[] ResizeImage(string imagePath, float scalePercentage = 0.5f, int compressionPercentage = 75)
        {
            // A plain path with no scheme parses to a Uri without one, and GetPathFromUri then
            // returns that path unchanged.
            var imageUri = global::Android.Net.Uri.Parse(imagePath);

            var realPath = imageUri?.GetPathFromUri();

            if (string.IsNullOrWhiteSpace(realPath))
            {
                return Array.Empty<byte>();
            }

            using var bmp = BitmapFactory.DecodeFile(realPath);

            if (bmp is null)
            {
                return Array.Empty<byte>();
            }

            var rotation = RetrieveRotation(realPath);
            // At a scale of exactly 1 with no EXIF rotation the bitmap is only recompressed.
            if (Math.Abs(scalePercentage - 1F) == 0 && rotation == 0)
            {
                using var stream = new MemoryStream();
                // compressionPercentage is passed as the JPEG quality, where a higher value gives
                // larger and sharper output.
                bmp.Compress(Bitmap.CompressFormat.Jpeg, compressionPercentage, stream);
                return stream.ToArray();
            }

            var matrix = new Matrix();
            // Scaling is applied before rotation. For example, a 4000×3000 image at 0.5 with 90
            // degrees becomes 2000×1500 and then 1500×2000.
            matrix.PostScale(scalePercentage, scalePercentage);
            matrix.PostRotate(rotation);
            using var resized = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, false);
            if (resized is null)
            {
                return Array.Empty<byte>();
            }
            using var outStream = new MemoryStream();
            resized.Compress(Bitmap.CompressFormat.Jpeg, compressionPercentage, outStream);
            matrix.Dispose();
            return outStream.ToArray();
        }

        private static int RetrieveRotation(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                return 0;
            }

            var exif = new ExifInterface(imagePath);
            try
            {
                // A missing orientation tag defaults to 1, the normal orientation, which maps to
                // 0. Mirrored orientations also map to 0.
                var orientation = (global::Android.Media.Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, 1);
                return orientation switch
                {
                    global::Android.Media.Orientation.Rotate90 => 90,
                    global::Android.Media.Orientation.Rotate180 => 180,
                    global::Android.Media.Orientation.Rotate270 => 270,
                    _ => 0
                };
            }
            catch (Exception ex)
            {
                // May be a non-supported raw image format, or corrupt
                Log.Error(ex, "Image Resize Service (Android) - Retrieve Rotation {Message}", ex.Message);
                return 0;
            }
        }
    }
}
