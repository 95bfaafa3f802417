/*
 * Stores an event callback as its method plus a weak reference to its target, so subscribing
 * Handler does not keep the subscriber alive; each raise rebuilds the delegate only while the
 * target still exists.
 */
using System;
using System.Reflection;

namespace VelriVik.Mobile.Common.Shared.Infrastructure
{
    public sealed class WeakEventHandler<TEventArgs>
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler<TEventArgs> callback)
        {
            _method = callback.GetMethodInfo();
            // Passing true keeps tracking the target through finalization, so it can still be
            // reached after its finalizer has run.
            _targetReference = new WeakReference(callback.Target, true);
        }

        public void Handler(object sender, TEventArgs e)
        {
            var target = _targetReference.Target;
            if (target != null)
            {
                var callback = _method.CreateDelegate(typeof(Action<object, TEventArgs>), target) as Action<object, TEventArgs>;
                callback?.Invoke(sender, e);
            }
        }
    }
}
