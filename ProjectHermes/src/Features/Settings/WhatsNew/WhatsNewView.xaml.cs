/*
 * Plays an animation on this page whenever the view model sends a "PlayAnimation" message, and
 * hides the animation once it finishes. Both hooks are added on appearing and removed on
 * disappearing, so the page reacts only while shown.
 */
using Xamarin.Forms;
using DryIoc;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Settings.WhatsNew
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewView : BasePageView
    {
        public WhatsNewView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            WhatsNewAnimation.OnFinishedAnimation += WhatsNewAnimationFinished;

            // The message handler runs on the sender's thread, so playback is moved to the main
            // thread.
            App.Container.Resolve<IMessagingCenter>().Subscribe<WhatsNewViewModel>(this, "PlayAnimation", model =>
            {
                MainThread.BeginInvokeOnMainThread(() => WhatsNewAnimation.PlayAnimation());
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaching here keeps repeated appearances from stacking duplicate handlers.
            WhatsNewAnimation.OnFinishedAnimation -= WhatsNewAnimationFinished;

            App.Container.Resolve<IMessagingCenter>().Unsubscribe<WhatsNewViewModel>(this, "PlayAnimation");
        }

        private void WhatsNewAnimationFinished(object sender, System.EventArgs e)
        {
            WhatsNewAnimation.IsVisible = false;
        }
    }
}
