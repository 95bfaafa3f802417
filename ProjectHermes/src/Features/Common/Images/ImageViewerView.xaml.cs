/*
 * Code-behind for a XAML page based on BasePageView; its markup is compiled at build time.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common.Images
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewerView : BasePageView
    {
        public ImageViewerView()
        {
            // Builds the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
