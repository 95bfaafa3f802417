/*
 * Declares resizing an image file into bytes; scale defaults to 0.5 and compression to 75.
 */
namespace VelriVik.Mobile.Common.Shared.Services.Media
{
    public interface IImageResizeService
    {
        byte[] ResizeImage(string imagePath, float scalePercentage = 0.5f, int compressionPercentage = 75);
    }
}
