/*
 * Builds a dark resource dictionary: it loads the XAML-defined resources, then adds dark
 * MaterialFrame theme and blur values under string keys.
 */
using Xamarin.Forms;

namespace ProjectHermes.StaticResources
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
            
            // These keys must not also be defined in the XAML, since adding a key that is already
            // present fails.
            Add("MaterialFrameTheme", Sharpnado.MaterialFrame.MaterialFrame.Theme.Dark);
            Add("MaterialFrameBlurStyle", Sharpnado.MaterialFrame.MaterialFrame.BlurStyle.Dark);
        }
    }
}
