/*
 * On Android only, this page plays a one-time entrance animation: sizing pushes the details and
 * header frames off screen, and appearing runs the slide and scale animations.
 */
using ProjectHermes.Features.Common;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Pump
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePumpView : BasePageView
    {
        public ManagePumpView()
        {
            // Starts true so that the first sizing and the first appearance both take the
            // animation path.
            _needsToPlayAnimation = true;
            InitializeComponent();
            this.SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        bool _needsToPlayAnimation;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.TranslationY = Page.Height; // push off screen so it can slide up from bottom
                // The header starts one page width to the right, off screen horizontally.
                HeaderFrame.TranslationX = Page.Width;
            }
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.SlideUp(600, null, "Slide Up");
                HeaderFrame.SlideIn(600, null, "Slide In");
                SaveButton.ScaleOut(600, null, "Scale Out");
                // Cleared after the animations start, so later appearances and resizes leave the
                // frames in place.
                _needsToPlayAnimation = false;
            }
        }
    }
}
