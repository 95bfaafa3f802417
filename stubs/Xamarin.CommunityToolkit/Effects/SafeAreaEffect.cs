// Stand-in for Xamarin.CommunityToolkit: marks a view as kept inside the screen's safe area (kept; the stand-in screen has no insets).
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class SafeAreaEffect
    {
        public static readonly BindableProperty SafeAreaProperty =
            BindableProperty.CreateAttached("SafeArea", typeof(bool), typeof(SafeAreaEffect), false);

        public static bool GetSafeArea(BindableObject view)
        {
            return (bool)view.GetValue(SafeAreaProperty);
        }

        public static void SetSafeArea(BindableObject view, bool value)
        {
            view.SetValue(SafeAreaProperty, value);
        }
    }
}
