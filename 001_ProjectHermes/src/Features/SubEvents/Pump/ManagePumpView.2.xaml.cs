using Xamarin.Forms;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Pump
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePumpView : BasePageView
    {
        
    }
}
