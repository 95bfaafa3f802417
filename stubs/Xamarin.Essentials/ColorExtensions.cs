// Stand-in for Xamarin.Essentials: ColorExtensions, System.Drawing colours as Android's ARGB ints.
using System.Drawing;

namespace Xamarin.Essentials
{
    public static class ColorExtensions
    {
        public static int ToInt(this Color color) => color.ToArgb();
    }
}
