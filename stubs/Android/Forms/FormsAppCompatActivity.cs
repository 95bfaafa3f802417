// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, which hosts a Forms Application and passes the activity's lifecycle, app links and back button to it.
using System;
using System.Linq;
using Android.Content;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application _application;
        private bool _started;
        private bool _stopped;

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication.");
            }

            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform.Track(application);
        }

        /// <summary>
        /// The first start starts the app; a start after a stop resumes it.
        /// </summary>
        protected internal override void OnStart()
        {
            base.OnStart();
            if (_stopped)
            {
                _stopped = false;
                _application?.SendResume();
            }
            else if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        /// <summary>
        /// A link the activity is opened with (a view intent with data) reaches the app as an app
        /// link request.
        /// </summary>
        protected internal override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent?.Action == Intent.ActionView && intent.Data != null)
            {
                _application?.SendOnAppLinkRequestReceived(new Uri(intent.Data.ToString()));
            }
        }

        /// <summary>
        /// The top modal page, else the main page, handles the back button; an unhandled modal
        /// is popped, and an unhandled main page finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            if (mainPage == null)
            {
                base.OnBackPressed();
                return;
            }

            var modal = mainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    mainPage.Navigation.PopModalAsync();
                }

                return;
            }

            if (!mainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
