/*
 * Navigation page that makes its bar transparent whichever constructor runs. While
 * IgnoreLayoutChange is true, size allocations are not passed on to the base page, so its layout
 * stays as it was.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Pages
{
    public class CustomNavigationPage : NavigationPage
    {
        public bool IgnoreLayoutChange { get; set; }

        public CustomNavigationPage()
        {
            SetTransparentNavigationBar();
        }

        public CustomNavigationPage(Page root) : base(root)
        {
            SetTransparentNavigationBar();
        }

        private void SetTransparentNavigationBar()
        {
            BarBackgroundColor = Color.Transparent;
            // The translucent bar and hidden separator are iOS platform settings, so on other
            // platforms only the transparent background colour applies.
            this.On<iOS>().EnableTranslucentNavigationBar();
            this.On<iOS>().SetHideNavigationBarSeparator(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (!IgnoreLayoutChange)
            {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
