// Stand-in for MagicGradients: gradients written as a CSS stylesheet (kept as written, not parsed or painted).
using Xamarin.Forms;

namespace MagicGradients
{
    [ContentProperty(nameof(Stylesheet))]
    public class CssGradientSource : IGradientSource
    {
        public string Stylesheet { get; set; }
    }
}
