// Stand-in for Xamarin.FFImageLoading.Svg.Forms: a CachedImage whose Source names an SVG picture.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
