/*
 * Backs a resource dictionary whose entries come from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubEventStyles : ResourceDictionary
    {
        public SubEventStyles()
        {
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
