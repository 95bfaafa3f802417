using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

namespace ProjectHermes.Features.SubEvents.Sleep
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageSleepView : BasePageView
    {
        public ManageSleepView()
        {
            // The constructor body runs after the field initializer, so this true is the value in
            // effect.
            _needsToPlayAnimation = true;
            InitializeComponent();
            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        private bool _needsToPlayAnimation = false;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Runs on size allocation while the animation is pending, placing the card one
                // page height below and the header one page width to the side, so the animations
                // begin off screen.
                DetailsFrame.TranslationY = Page.Height; //slide up
                HeaderFrame.TranslationX = Page.Width; //slide in
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag is cleared only inside the Android branch, so later appearances skip the
            // animations there; on other platforms it stays true.
            if (_needsToPlayAnimation)
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    DetailsFrame.SlideUp(600, null, "Slide Up"); //slide up
                    HeaderFrame.SlideIn(600, null, "Slide In"); //slide in
                    SaveButton.ScaleOut(600, null, "Scale Out"); //scale out

                    _needsToPlayAnimation = false;
                }
            }
        }
    }
}
