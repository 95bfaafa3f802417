/*
 * Code-behind page that does nothing but load its compiled XAML layout on top of BasePageView.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.InAppPurchases
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseView : BasePageView
    {
        public PurchaseView()
        {
            InitializeComponent();
        }
    }
}
