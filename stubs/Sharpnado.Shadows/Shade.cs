// Stand-in for Sharpnado.Shadows: one shade of a Shadows view.
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public class Shade
    {
        public Point Offset { get; set; }

        public Color Color { get; set; }

        public double Opacity { get; set; }

        public double BlurRadius { get; set; }
    }
}
