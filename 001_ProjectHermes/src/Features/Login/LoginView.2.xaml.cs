using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : BasePageView
    {
    }
}
