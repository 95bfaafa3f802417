// Stand-in for Acr.UserDialogs: the static entry point, shared and Android halves in one class.
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        /// <summary>
        /// The stand-in device shows dialogs through the host, so no activity is needed to draw them.
        /// </summary>
        public static void Init(Activity activity)
        {
        }
    }
}
