// Stand-in for Mono.Android: Android.App.Activity.
using Android.Content;

namespace Android.App
{
    public class Activity : Context
    {
    }
}
