/*
 * On Android, plays a one-time entrance animation: size allocation moves the details and header
 * frames off-screen, and the first OnAppearing animates them into place.
 */
using ProjectHermes.Features.Common;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.BreastFeed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageBreastFeedView : BasePageView
    {
        public ManageBreastFeedView()
        {
            // Set before InitializeComponent so any size pass during setup already moves the
            // frames off-screen.
            _needsToPlayAnimation = true;

            InitializeComponent();

            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        private bool _needsToPlayAnimation;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Shifting by Page.Height and Page.Width places the frames just outside the
                // visible area, where the slides start from.
                DetailsFrame.TranslationY = Page.Height;
                HeaderFrame.TranslationX = Page.Width;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.SlideUp(600, animationName: "Slide Up");
                HeaderFrame.SlideIn(600, animationName: "Slide In");
                SaveButton.ScaleOut(600, animationName: "Scale Out");

                // Cleared so later appearances and size passes neither replay the animation nor
                // move the frames off-screen again.
                _needsToPlayAnimation = false;
            }
        }
    }
}
