using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingSettingsView : BasePageView
    {
        /// <summary>
        /// Starts true so the first appearance plays the animation; cleared after it plays, so
        /// later appearances of this same instance skip it.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        public OnboardingSettingsView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                // The numbers are passed straight to an extension whose code is not shown.
                SettingsGrid.FadeInAndSlideUpChildren(400, 200);
                NextButton.ScaleOut(200);

                _needsToPlayAnimation = false;
            }
        }
    }
}
