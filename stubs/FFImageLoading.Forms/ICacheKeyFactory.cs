// Stand-in for Xamarin.FFImageLoading.Forms: gives the cache key of an image source.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public interface ICacheKeyFactory
    {
        string GetKey(ImageSource imageSource, object bindingContext);
    }
}
