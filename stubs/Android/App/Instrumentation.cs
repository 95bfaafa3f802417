// Stand-in for Mono.Android: Android.App.Instrumentation, the hooks by which the host (or a test) plays Android's part.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// Drives activities through their lifecycle and runs the main thread's queue. The thread that
    /// runs the queue is the main thread; Device.BeginInvokeOnMainThread, timers and work requests
    /// take effect only when it runs.
    /// </summary>
    public class Instrumentation
    {
        private static readonly List<Activity> _resumed = new List<Activity>();
        private static readonly List<Intent> _started = new List<Intent>();

        /// <summary>
        /// Intents started that no app on the stand-in device answers (a settings page, a browser),
        /// in order.
        /// </summary>
        public static IReadOnlyList<Intent> StartedActivities
        {
            get
            {
                lock (_started)
                {
                    return _started.ToArray();
                }
            }
        }

        internal static bool HasResumedActivity
        {
            get
            {
                lock (_resumed)
                {
                    return _resumed.Count > 0;
                }
            }
        }

        internal static void Start(Intent intent)
        {
            lock (_started)
            {
                _started.Add(intent);
            }
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            MainQueue.SetMainThread();
            activity.OnCreate(icicle);
            Firebase.Messaging.FirebaseAutoInit.OnProcessStart();
        }

        public void CallActivityOnStart(Activity activity) => activity.OnStart();

        public void CallActivityOnResume(Activity activity)
        {
            activity.OnResume();
            lock (_resumed)
            {
                _resumed.Add(activity);
            }
        }

        public void CallActivityOnPause(Activity activity)
        {
            lock (_resumed)
            {
                _resumed.Remove(activity);
            }

            activity.OnPause();
        }

        public void CallActivityOnStop(Activity activity) => activity.OnStop();

        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.OnNewIntent(intent);

        /// <summary>
        /// Runs on this thread everything queued for the main thread that is due, including what
        /// those actions queue, until nothing is due.
        /// </summary>
        public void WaitForIdleSync() => MainQueue.RunUntilIdle();

        /// <summary>
        /// Runs the main thread's queue on this thread for the given time: timers that fall due,
        /// and work posted from other threads, run as they come.
        /// </summary>
        public void RunMainLoopFor(TimeSpan duration) => MainQueue.RunFor(duration);
    }
}
