// Stand-in for Xamarin.Forms.PancakeView: the shadow a PancakeView casts (kept, not drawn).
namespace Xamarin.Forms.PancakeView
{
    public class DropShadow
    {
        public Color Color { get; set; }

        public Point Offset { get; set; }

        public float BlurRadius { get; set; }

        public float Opacity { get; set; }
    }
}
