/*
 * Loads the light dictionary from XAML, then adds the light MaterialFrame theme and blur style
 * under two fixed keys.
 */
using Xamarin.Forms;

namespace ProjectHermes.StaticResources
{
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
            
            Add("MaterialFrameTheme", Sharpnado.MaterialFrame.MaterialFrame.Theme.Light);
            Add("MaterialFrameBlurStyle", Sharpnado.MaterialFrame.MaterialFrame.BlurStyle.Light);
        }
    }
}
