// Stand-in for Mono.Android: Android.Content.Context, the app's environment on the stand-in device.
namespace Android.Content
{
    public class Context
    {
    }
}
