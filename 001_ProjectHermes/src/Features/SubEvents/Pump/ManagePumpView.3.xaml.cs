using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Pump
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePumpView : BasePageView
	{
        public ManagePumpView()
        {
            // Builds the controls declared in the XAML; must run before any named element is
            // touched.
            InitializeComponent();
        }
    }
}
