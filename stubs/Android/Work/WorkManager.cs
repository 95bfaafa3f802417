// Stand-in for Xamarin.AndroidX.Work.Runtime: WorkManager runs its workers on the stand-in device's main-thread queue.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Google.Common.Util.Concurrent;
using Java.Util.Concurrent;

namespace AndroidX.Work
{
    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
        }

        /// <summary>
        /// Called on the main thread; the work is done when the returned future completes.
        /// </summary>
        public abstract IListenableFuture StartWork();

        public sealed class Result : Java.Lang.Object
        {
            private readonly string _outcome;

            private Result(string outcome)
            {
                _outcome = outcome;
            }

            public static Result InvokeSuccess() => new Result("Success");

            public static Result InvokeFailure() => new Result("Failure");

            public override string ToString() => _outcome;
        }
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters()
        {
        }
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal WorkRequest(Builder builder)
        {
            WorkerType = builder.WorkerType;
            InitialDelay = builder.InitialDelay;
        }

        internal Type WorkerType { get; }

        internal TimeSpan InitialDelay { get; }

        internal virtual TimeSpan? RepeatInterval => null;

        public abstract class Builder : Java.Lang.Object
        {
            internal Builder(Type workerType)
            {
                WorkerType = workerType;
            }

            internal Type WorkerType { get; }

            internal TimeSpan InitialDelay { get; private set; }

            internal List<string> Tags { get; } = new List<string>();

            public Builder SetInitialDelay(long duration, TimeUnit timeUnit)
            {
                InitialDelay = timeUnit.ToTimeSpan(duration);
                return this;
            }

            public WorkRequest Build() => BuildRequest();

            internal abstract WorkRequest BuildRequest();
        }
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        private OneTimeWorkRequest(Builder builder) : base(builder)
        {
        }

        public new sealed class Builder : WorkRequest.Builder
        {
            public Builder(Type workerClass) : base(workerClass)
            {
            }

            public Builder AddTag(string tag)
            {
                Tags.Add(tag);
                return this;
            }

            public new OneTimeWorkRequest Build() => new OneTimeWorkRequest(this);

            internal override WorkRequest BuildRequest() => Build();
        }
    }

    public sealed class PeriodicWorkRequest : WorkRequest
    {
        private readonly TimeSpan _interval;

        private PeriodicWorkRequest(Builder builder) : base(builder)
        {
            _interval = builder.Interval;
        }

        internal override TimeSpan? RepeatInterval => _interval;

        public new sealed class Builder : WorkRequest.Builder
        {
            public Builder(Type workerClass, TimeSpan repeatInterval) : base(workerClass)
            {
                // WorkManager raises an interval under 15 minutes to 15 minutes. This stub keeps
                // the interval as given.
                Interval = repeatInterval;
            }

            internal TimeSpan Interval { get; }

            internal override WorkRequest BuildRequest() => new PeriodicWorkRequest(this);
        }
    }

    public enum ExistingWorkPolicy
    {
        Replace,
    }

    public enum ExistingPeriodicWorkPolicy
    {
        Replace,
    }

    /// <summary>
    /// Each request's worker is made and started on the main-thread queue once its initial delay
    /// has passed, and a periodic one again after each interval. A newer request under the same
    /// unique name replaces the one before it, which then no longer starts.
    /// </summary>
    public sealed class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager _instance = new WorkManager();
        private readonly Dictionary<string, WorkRequest> _unique = new Dictionary<string, WorkRequest>();

        private WorkManager()
        {
        }

        public static WorkManager GetInstance(Context context) => _instance;

        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork) =>
            Enqueue(uniqueWorkName, periodicWork);

        public WorkContinuation BeginUniqueWork(string uniqueWorkName, ExistingWorkPolicy existingWorkPolicy, OneTimeWorkRequest work) =>
            new WorkContinuation(() => Enqueue(uniqueWorkName, work));

        private void Enqueue(string uniqueWorkName, WorkRequest request)
        {
            lock (_unique)
            {
                _unique[uniqueWorkName] = request;
            }

            void Run()
            {
                lock (_unique)
                {
                    if (_unique[uniqueWorkName] != request)
                    {
                        return;
                    }
                }

                var worker = (ListenableWorker)Activator.CreateInstance(request.WorkerType, Android.App.Application.Context, new WorkerParameters());
                // The returned future is neither awaited nor checked, so the next periodic run is
                // queued at once and a failure result changes nothing. WorkManager waits for that
                // result before the work counts as done.
                worker.StartWork();
                if (request.RepeatInterval.HasValue)
                {
                    MainQueue.PostDelayed(Run, request.RepeatInterval.Value);
                }
            }

            MainQueue.PostDelayed(Run, request.InitialDelay);
        }
    }

    public sealed class WorkContinuation : Java.Lang.Object
    {
        private readonly Action _enqueue;

        internal WorkContinuation(Action enqueue)
        {
            _enqueue = enqueue;
        }

        public void Enqueue() => _enqueue();
    }
}
