/*
 * Android renderer for CustomNavigationPage that extends the base layout. After the base pass, it
 * sets the page's container area to the renderer's full size and stretches every child except the
 * toolbar over that whole area.
 */
using Android.Content;
using VelriVik.Mobile.Common.Platforms.Android.Renderers;
using VelriVik.Mobile.Common.Shared.Infrastructure.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(CustomNavigationPage), typeof(CustomNavigationPageRenderer))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Renderers
{
    public class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        public CustomNavigationPageRenderer(Context context) : base(context)
        {
        }

        public new IPageController PageController => Element;
        public CustomNavigationPage? CustomNavigationView => (CustomNavigationPage)Element;

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // IgnoreLayoutChange is true only while the base layout runs, and it is reset before
            // this method does its own layout work.
            CustomNavigationView.IgnoreLayoutChange = true;
            base.OnLayout(changed, l, t, r, b);
            CustomNavigationView.IgnoreLayoutChange = false;

            var height = b - t;

            // Pixel sizes are converted to Forms units; for example, a 1080-pixel width at density
            // 3 becomes 360.
            PageController.ContainerArea = new Rectangle(0, 0, Context.FromPixels(r - l), Context.FromPixels(height));

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child is not AndroidX.AppCompat.Widget.Toolbar && child is not null)
                {
                    child.Layout(0, 0, r - l, height);
                }
            }
        }
    }
}
