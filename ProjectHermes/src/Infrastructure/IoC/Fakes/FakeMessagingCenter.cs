/*
 * Messaging center whose every member has an empty body: sends reach no one and subscriptions are
 * not stored, so callbacks never fire.
 */
using System;

using Xamarin.Forms;

namespace ProjectHermes.Infrastructure.IoC.Fakes
{
    public class FakeMessagingCenter : IMessagingCenter
    {
        public void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
        }

        public void Send<TSender>(TSender sender, string message) where TSender : class
        {
        }

        /// <summary>
        /// The callback is dropped here, which is why a matching Send never invokes it and
        /// Unsubscribe has nothing to remove.
        /// </summary>
        public void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
        }

        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null)
            where TSender : class
        {
        }

        public void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
        }

        public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
        }
    }
}
