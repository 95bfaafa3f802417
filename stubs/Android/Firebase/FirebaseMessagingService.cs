// Stand-in for Xamarin.Firebase.Messaging: the messaging service's callbacks and the message they carry.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        private RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

            /// <summary>
            /// The address is ignored here; the real builder keeps it as the message's To.
            /// </summary>
            public Builder(string to)
            {
            }

            public Builder AddData(string key, string value)
            {
                _data[key] = value;
                return this;
            }

            public RemoteMessage Build() => new RemoteMessage(new Dictionary<string, string>(_data));
        }
    }
}
