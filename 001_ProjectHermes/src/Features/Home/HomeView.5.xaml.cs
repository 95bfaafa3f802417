using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Styles.Animations;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BasePageView
    {
    }
}
