/*
 * Plays a one-time entrance animation for the weight page on Android. When the page is sized, the
 * details and header frames are pushed off-screen, and when it appears they are animated back in
 * and the save button is scaled.
 */
using ProjectHermes.Features.Common;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Weight
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageWeightView : BasePageView
    {
        /// <summary>
        /// Stays true until the first Android appearance runs the animations, so later resizes and
        /// reappearances leave the frames in place.
        /// </summary>
        bool _needsToPlayAnimation;

        public ManageWeightView()
        {
            _needsToPlayAnimation = true;

            InitializeComponent();

            //dynamically change the navigation page color
            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Offsetting by the full page height starts the frame below the visible area,
                // ready to slide up.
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
                DetailsFrame.SlideUp(600, null, "Slide Up");

                HeaderFrame.SlideIn(600, null, "Slide In");

                SaveButton.ScaleOut(600, null, "Scale Out");

                // Cleared here rather than in OnSizeAllocated, so every sizing pass before the
                // first appearance still keeps the frames off-screen.
                _needsToPlayAnimation = false;
            }
        }
    }
}
