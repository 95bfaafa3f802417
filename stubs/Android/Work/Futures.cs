// Stand-in for Xamarin.AndroidX.Concurrent.Futures and Xamarin.Google.Guava.ListenableFuture: a future completed through its completer.
using System.Threading.Tasks;
using Android.Runtime;
using Google.Common.Util.Concurrent;

namespace AndroidX.Concurrent.Futures
{
    public static class CallbackToFutureAdapter
    {
        /// <summary>
        /// Hands the resolver a completer at once; the future completes when the completer is set.
        /// </summary>
        public static IListenableFuture GetFuture(IResolver callback)
        {
            var completer = new Completer();
            // An exception thrown here leaves GetFuture itself. AndroidX catches it and fails the
            // returned future instead.
            callback.AttachCompleter(completer);
            return completer.Future;
        }

        public interface IResolver
        {
            Java.Lang.Object AttachCompleter(Completer completer);
        }

        public sealed class Completer : Java.Lang.Object
        {
            internal ResolvableFuture Future { get; } = new ResolvableFuture();

            public bool Set(Java.Lang.Object value) => Future.Value.TrySetResult(value);
        }

        internal sealed class ResolvableFuture : Java.Lang.Object, IListenableFuture
        {
            internal TaskCompletionSource<Java.Lang.Object> Value { get; } = new TaskCompletionSource<Java.Lang.Object>(TaskCreationOptions.RunContinuationsAsynchronously);

            public bool IsDone => Value.Task.IsCompleted;

            public Java.Lang.Object Get() => Value.Task.GetAwaiter().GetResult();
        }
    }
}

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture : IJavaObject
    {
        bool IsDone { get; }

        Java.Lang.Object Get();
    }
}
