using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileToolbar : CustomContentView
    {
        public ProfileToolbar()
        {
            // Builds the XAML tree, whose bindings all read properties from this view through
            // RootView.
            InitializeComponent();
        }
    }
}
