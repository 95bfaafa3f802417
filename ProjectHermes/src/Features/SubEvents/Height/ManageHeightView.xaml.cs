/*
 * On Android, moves the details and header frames offscreen whenever the page is sized, then
 * animates them and the save button into view the first time the page appears. The constructor
 * sets a flag, and OnAppearing clears it, so the animation plays once per view instance.
 */
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Infrastructure.Controls;
using Sharpnado.MaterialFrame;
using Sharpnado.Shades;
using VelriVik.Mobile.Common.Shared.Controls;
using VelriVik.Mobile.Common.Shared.Effects;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Height
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageHeightView : BasePageView
    {
        public ManageHeightView()
        {
            _needsToPlayAnimation = true;

            InitializeComponent();

            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        /// <summary>
        /// Stays true until the first Android OnAppearing animation runs and is never set again, so
        /// returning to the page does not replay it.
        /// </summary>
        private bool _needsToPlayAnimation;

        protected override void OnSizeAllocated(double width, double height)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Puts the frames one page height down and one page width right, offscreen, as
                // starting positions for the animations in OnAppearing.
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
                DetailsFrame.SlideUp();
                HeaderFrame.SlideIn();
                SaveButton.ScaleOut();

                _needsToPlayAnimation = false;
            }
        }
    }
}
