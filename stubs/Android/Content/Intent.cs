// Stand-in for Mono.Android: Android.Content.Intent.
namespace Android.Content
{
    public class Intent
    {
    }
}
