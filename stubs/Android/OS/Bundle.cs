// Stand-in for Mono.Android: Android.OS.Bundle.
namespace Android.OS
{
    public class Bundle
    {
    }
}
