/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings.ExportData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportDataView : BasePageView
    {
        public ExportDataView()
        {
            // Builds the controls declared in the page's XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
