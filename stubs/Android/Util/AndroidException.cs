// Stand-in for Mono.Android: Android.Util.AndroidException.
namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }
}
