// Stand-in for Xamarin.FFImageLoading.Transformations: crops an image to a circle (kept on the image, not drawn).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
