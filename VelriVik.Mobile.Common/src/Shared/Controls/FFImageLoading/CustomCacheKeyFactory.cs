using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Controls.FFImageLoading
{
    /// <summary>
    /// Keys web images on their address without the query, so a photo whose signed query (SAS
    /// token) changes is still found in the cache.
    /// </summary>
    public class CustomCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            // Any other source keeps the default key.
            return (imageSource as UriImageSource)?.Uri?.GetLeftPart(UriPartial.Path);
        }
    }
}
