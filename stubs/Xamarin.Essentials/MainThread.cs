// Stand-in for Xamarin.Essentials: MainThread, on the Forms main-thread queue once Forms.Init has set one.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        /// <summary>
        /// Runs at once on the main thread, or before Forms.Init has set a queue; else queues it.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var services = FormsPlatform.Services;
            if (services == null || !services.IsInvokeRequired)
            {
                action();
            }
            else
            {
                services.BeginInvokeOnMainThread(action);
            }
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () =>
            {
                await funcTask().ConfigureAwait(false);
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            var services = FormsPlatform.Services;
            if (services == null || !services.IsInvokeRequired)
            {
                return funcTask();
            }

            var completion = new TaskCompletionSource<T>();
            services.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    completion.SetResult(await funcTask().ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });

            return completion.Task;
        }
    }
}
