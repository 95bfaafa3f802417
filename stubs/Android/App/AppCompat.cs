// Stand-in for Xamarin.AndroidX.AppCompat: AppCompatActivity and the AppCompat Toolbar.
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        /// <summary>
        /// Lays out nothing, unlike the AppCompat Toolbar, which positions its children.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }
}
