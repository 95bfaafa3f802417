using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.SubEvents.Sleep
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageSleepView : BasePageView
    {
    }
}
