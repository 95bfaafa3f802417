using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Diaper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageDiaperView
    {
        public ManageDiaperView() : base()
        {
            _needsToPlayAnimation = true;
            InitializeComponent();

            // Dynamic binding lets the icon colour follow theme changes.
            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        private bool _needsToPlayAnimation;

        protected override void OnSizeAllocated(double width, double height)
        {
            if(_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android each layout pass parks the card one page-height below and the header
                // one page-width to the right, so the entrance animations can move them back in;
                // this repeats on every size change until the animations have been played.
                DetailsFrame.TranslationY = Page.Height;
                HeaderFrame.TranslationX = Page.Width;
            }
            

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            // The flag limits the entrance animations to the first appearance; returning to this
            // page does not replay them.
            if(_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.SlideUp(600, null, "Slide Up");
                HeaderFrame.SlideIn(600, null, "Slide In");
                SaveButton.ScaleOut(600, null, "Scale Out");
                _needsToPlayAnimation = false;
            }
            base.OnAppearing();
        }
    }
}
