using Sharpnado.Shades;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.HeadCircumference
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageHeadCircumferenceView
    {
        /// <summary>
        /// Set in the constructor and cleared after the first Android animation.
        /// </summary>
        private bool _needsToPlayAnimation;
        public ManageHeadCircumferenceView()
        {
            _needsToPlayAnimation = true;
            InitializeComponent();

            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Android only: until the animation has played, panels are pushed offscreen at
                // each size allocation so the entrance animations start from outside the page.
                // Page is the root element, so its Height and Width are the current page size.
                DetailsFrame.TranslationY = Page.Height;
                HeaderFrame.TranslationX = Page.Width;
            }
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs once per instance; later appearances, such as returning from another page, skip
            // the entrance animation.
            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.SlideUp();
                HeaderFrame.SlideIn();
                SaveButton.ScaleOut();
                _needsToPlayAnimation = false;
            }
        }
    }
}
