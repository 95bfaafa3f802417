using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Diaper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageDiaperView : BasePageView
    {

    }
}
