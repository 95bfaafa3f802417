/*
 * Code-behind for a compiled-XAML page; its constructor builds the visual tree and adds no other
 * logic.
 */
using ProjectHermes.Features.Common.Converters;
using Sharpnado.MaterialFrame;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.InAppPurchases
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountTypeChangedView : BasePageView
    {
        public AccountTypeChangedView()
        {
            // Named XAML elements stay null until this call assigns them.
            this.InitializeComponent();
        }
    }
}
