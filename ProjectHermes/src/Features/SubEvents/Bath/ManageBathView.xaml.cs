/*
 * Plays a one-time entrance animation for the bath management page on Android. Panels are offset
 * off-screen when the page is sized, then animated in on first appearance. A flag set in the
 * constructor gates both steps and is cleared once the animations start. On other platforms,
 * neither step runs.
 */
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Common.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Behaviours;
using VelriVik.Mobile.Common.Shared.Controls;
using Xamarin.Essentials;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

namespace ProjectHermes.Features.SubEvents.Bath
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageBathView
    {
        #region Constructors

        public ManageBathView()
        {
            _needsToPlayAnimation = true;
            InitializeComponent();

            // Binds the navigation icon color to a resource key rather than a fixed value, so it
            // follows later changes to that resource.
            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

        #endregion

        #region Members

        /// <summary>
        /// Stays true on non-Android platforms but is never acted on there.
        /// </summary>
        private bool _needsToPlayAnimation;

        #endregion

        #region Overridden

        protected override void OnSizeAllocated(double width, double height)
        {
            if (_needsToPlayAnimation && DeviceInfo.Platform== DevicePlatform.Android)
            {
                // Until the entrance animation has played, panels are pushed off-screen:
                // below by the page height and right by the page width, the start points for
                // SlideUp and SlideIn.
                DetailsFrame.TranslationY = Page.Height;
                HeaderFrame.TranslationX = Page.Width;
            }
               

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation&& DeviceInfo.Platform == DevicePlatform.Android)
            {
                DetailsFrame.SlideUp(600, null, "Slide Up");
                HeaderFrame.SlideIn(600, null, "Slide In");
                SaveButton.ScaleOut(600, null, "Scale Out");
                // Clearing here stops later appearances, such as returning from a pushed page,
                // from replaying the animations. It also stops size changes from pushing the
                // panels off-screen again.
                _needsToPlayAnimation = false;
            }
        }

        #endregion
    }
}
