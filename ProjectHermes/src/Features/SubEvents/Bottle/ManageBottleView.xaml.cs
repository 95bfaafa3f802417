using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;


using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Bottle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageBottleView : BasePageView
    {
        /// <summary>
        /// Page that runs the Android entrance animation once per instance. The flag starts true
        /// here and is cleared after the first OnAppearing, so returning to this page later does
        /// not replay it.
        /// </summary>
        public ManageBottleView()
        {
            _needsToPlayAnimation = true;
            InitializeComponent();

            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        private bool _needsToPlayAnimation;

        protected override void OnSizeAllocated(double width, double height)
        {
            //For some reason `HeaderFrame.TranslationX = Width;` and `DetailsFrame.TranslationY = Page.Height;` don't initialze the transition when setting the transition in `OnAppearing` i had to set it here
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Parks the details panel one page height below and the header one page width to
                // the right on each size pass before the animation plays, so the slides start off screen.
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
                // The page summary says the save button scales in, though the call used is
                // ScaleOut.
                SaveButton.ScaleOut(600, null, "Scale Out");

                _needsToPlayAnimation = false;
            }
        }
    }
}
