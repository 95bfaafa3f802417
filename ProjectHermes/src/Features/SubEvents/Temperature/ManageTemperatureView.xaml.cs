/*
 * Gives this temperature page a one-time entrance animation on Android. While the
 * `_needsToPlayAnimation` flag is set, layout passes move the details and header frames
 * off-screen, and `OnAppearing` then animates them back with the save button before clearing the
 * flag. On other platforms neither step runs.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Common.Images;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.SubEvents;
using ProjectHermes.Features.SubEvents.Common;
using ProjectHermes.Infrastructure.Controls;
using ProjectHermes.Resources;
using ProjectHermes.Resources.Fonts;
using VelriVik.Mobile.Common.Shared.Controls;
using VelriVik.Mobile.Common.Shared.Effects;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Temperature
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageTemperatureView : BasePageView
    {
        public ManageTemperatureView()
        {
            // Set true so the first layout and first appearance on Android play the entrance.
            _needsToPlayAnimation = true;

            InitializeComponent();

            // Binds the navigation icon color to the resource key, so it follows later changes to
            // that resource.
            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        #region Override Methods

        private bool _needsToPlayAnimation;

        /// <summary>
        /// Runs on every layout pass, but the frames are pushed off-screen only while the entrance
        /// animation is still pending.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if(_needsToPlayAnimation && Device.RuntimePlatform == Device.Android)
            {
                //  Prepare animations
                DetailsFrame.TranslationY = Page.Height;
                HeaderFrame.TranslationX = Page.Width;
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && Device.RuntimePlatform == Device.Android)
            {
                // Each call runs for 600 ms.
                DetailsFrame.SlideUp(600, null, "Slide Up");
                HeaderFrame.SlideIn(600, null, "Slide In");
                SaveButton.ScaleOut(600, null, "Scale Out");
                // Cleared here so later layout passes and reappearances neither move the frames
                // off-screen again nor replay the animation.
                _needsToPlayAnimation = false;
            }
        }

        #endregion
    }
}
