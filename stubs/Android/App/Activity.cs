// Stand-in for Mono.Android: Android.App.Activity, driven through its lifecycle by Instrumentation.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        private Window _window;

        public Intent Intent { get; set; } = new Intent();

        public Window Window => _window ??= new Window(this);

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Only sets IsFinishing, unlike Android, which also takes the activity through pause, stop
        /// and destroy.
        /// </summary>
        public void Finish() => IsFinishing = true;

        public void RunOnUiThread(Action action)
        {
            if (MainQueue.IsMainThread)
            {
                action();
            }
            else
            {
                MainQueue.Post(action);
            }
        }

        /// <summary>
        /// The answering activity runs on the main thread and its result comes back through
        /// OnActivityResult, Ok with its data or Canceled when it gives none.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent.Answer == null)
            {
                Instrumentation.Start(intent);
                return;
            }

            MainQueue.Post(() =>
            {
                var data = intent.Answer();
                OnActivityResult(requestCode, data == null ? Result.Canceled : Result.Ok, data);
            });
        }

        /// <summary>
        /// These lifecycle callbacks do nothing, so an override that skips the base call still
        /// works here, unlike Android, which throws SuperNotCalledException.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();
    }

    public enum Result
    {
        Ok = -1,
        Canceled = 0,
    }
}
