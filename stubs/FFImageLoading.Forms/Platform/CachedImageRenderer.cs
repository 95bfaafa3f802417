// Stand-in for Xamarin.FFImageLoading.Forms (Android): start-up calls; the stand-in CachedImage is an Image and needs no renderer of its own, so there is nothing to set up.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool enableFastRenderer)
        {
        }

        public static void InitImageViewHandler()
        {
        }
    }
}
