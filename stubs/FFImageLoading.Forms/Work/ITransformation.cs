// Stand-in for Xamarin.FFImageLoading: a transformation of a loaded image; the stand-ins keep transformations and apply none.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
