// Stand-in for Xamarin.Firebase.Messaging: Firebase's auto-init, which gets the device a registration token when the app's process starts and hands it to the app's messaging service.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Android;
using Android.App;

namespace Firebase.Messaging
{
    internal static class FirebaseAutoInit
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        private static bool _started;

        /// <summary>
        /// A device with no token yet gets a new one, kept in the device folder, and the app's
        /// messaging service (the one whose intent filter takes MESSAGING_EVENT) is handed it on a
        /// background thread; a later start hands nothing.
        /// </summary>
        internal static void OnProcessStart()
        {
            if (_started)
            {
                return;
            }

            _started = true;
            var tokenPath = Path.Combine(DeviceFolder.SubFolder("firebase"), "token");
            var android = typeof(FirebaseAutoInit).Assembly;
            var serviceType = AssemblyLoadContext.GetLoadContext(android).Assemblies
                .Where(x => x.GetReferencedAssemblies().Any(y => y.Name == android.GetName().Name))
                .SelectMany(x => x.GetTypes())
                .FirstOrDefault(x => typeof(FirebaseMessagingService).IsAssignableFrom(x) && x.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(y => y.Actions.Contains(MessagingEvent)));
            if (serviceType == null || File.Exists(tokenPath))
            {
                return;
            }

            var token = DeviceAccount.NewSecret();
            File.WriteAllText(tokenPath, token);
            Task.Run(() => ((FirebaseMessagingService)Activator.CreateInstance(serviceType)).OnNewToken(token));
        }
    }
}
