// Stand-in for Xamarin.FFImageLoading.Transformations: tints an image with a colour (kept on the image, not drawn).
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public TintTransformation(int r, int g, int b, int a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; }

        public int G { get; }

        public int B { get; }

        public int A { get; }

        public bool EnableSolidColor { get; set; }
    }
}
