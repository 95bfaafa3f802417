/*
 * Login page code-behind whose constructor only builds the page from its compiled XAML markup.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : BasePageView
    {
        public LoginView()
        {
            // Named elements from the XAML stay null until this generated call has run.
            InitializeComponent();
        }
    }
}
