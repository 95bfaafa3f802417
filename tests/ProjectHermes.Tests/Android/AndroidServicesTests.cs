/*
 * Runs three Android platform services on this machine. The image resizer must scale a JPEG and
 * honour its EXIF orientation, the integrity check must refuse signatures not on its list, and the
 * file service must create a file without emptying one that already exists. The shared
 * DeviceFolderCollection keeps these tests from running alongside others that also set the
 * process-wide HERMES_DEVICE_DIR.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using VelriVik.Mobile.Common.Platforms.Android.Services.App;
using VelriVik.Mobile.Common.Platforms.Android.Services.IO;
using VelriVik.Mobile.Common.Platforms.Android.Services.Media;
using Xunit;

// The namespace is not ...Tests.Android, which would hide the global Android namespace from the other tests.
namespace ProjectHermes.Tests.Droid
{
    [Collection(DeviceFolderCollection.Name)]
    public class AndroidServicesTests
    {
        /// <summary>
        /// A 400 by 200 image scaled by 0.5 becomes 200 by 100. The cases expect that size for
        /// orientation 1 and the swapped 100 by 200 for orientation 6.
        /// </summary>
        [Theory]
        [InlineData(1, 200, 100)]
        [InlineData(6, 100, 200)]
        public void ImageResizeService_ScalesThePhotoAndTurnsItUpright(int exifOrientation, int width, int height)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SKBitmap(400, 200))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                // An EXIF block holding only the orientation tag, put straight after the start-of-image marker.
                var exif = new byte[] { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)exifOrientation, 0, 0, 0, 0, 0, 0 };
                var jpeg = data.ToArray();
                // The encoded JPEG is split after its first two bytes, so the EXIF block sits
                // between them and the rest of the image.
                File.WriteAllBytes(path, jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray());
            }

            try
            {
                // The resized output is decoded again only to read its final width and height.
                using var resized = SKBitmap.Decode(new ImageResizeService().ResizeImage(path, 0.5f));

                Assert.Equal((width, height), (resized.Width, resized.Height));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AppIntegrityService_RefusesAPackageWithNoListedSignature()
        {
            var service = new AppIntegrityService();

            Assert.False(service.IsValid(new string[0]));
            Assert.False(service.IsValid(new[] { "da39a3ee5e6b4b0d3255bfef95601890afd80709" }));
        }

        [Fact]
        public void FileService_CreatesAFileInTheAppFolderAndNeverEmptiesIt()
        {
            // Each run gets a fresh folder. The finally block deletes it only if it exists, since
            // the test itself never creates it.
            var deviceFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", deviceFolder);
            var service = new FileService();
            var path = Path.Combine(service.DocumentsPath, Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                service.CreateFile(path);
                Assert.Equal("", File.ReadAllText(path));

                File.WriteAllText(path, "kept");
                // The second call on an existing file must leave its text in place rather than
                // leave an empty file.
                service.CreateFile(path);

                Assert.Equal("kept", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
                if (Directory.Exists(deviceFolder))
                {
                    Directory.Delete(deviceFolder, true);
                }
            }
        }
    }
}
