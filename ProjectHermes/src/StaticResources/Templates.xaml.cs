/*
 * Xamarin.Forms resource dictionary whose entries come from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.StaticResources
{
    public partial class Templates : ResourceDictionary
    {
        public Templates()
        {
            // Loads the XAML-declared entries into this dictionary.
            InitializeComponent();
        }
    }
}
