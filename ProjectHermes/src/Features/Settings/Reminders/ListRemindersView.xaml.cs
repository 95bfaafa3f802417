/*
 * On Android only, gives the page a one-time entrance: each size allocation before the first
 * appearance moves the details frame down by the page height and the header frame right by the
 * page width, then OnAppearing calls SlideUp and SlideIn and clears the flag.
 */
using ProjectHermes.Common.Representations.Child;
using Sharpnado.MaterialFrame;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings.Reminders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListRemindersView : BasePageView
    {
        /// <summary>
        /// Starts true and is cleared only in OnAppearing after the Android animations start.
        /// </summary>
        bool _needsToPlayAnimation;

        public ListRemindersView()
        {
		    _needsToPlayAnimation = true;

		    InitializeComponent();

            SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
        }

		protected override void OnSizeAllocated(double width, double height)
		{
			if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
			{
				DetailsFrame.TranslationY = Page.Height;
				HeaderFrame.TranslationX = Page.Width;
			}

			base.OnSizeAllocated(width, height);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
			{
				DetailsFrame.SlideUp();
				HeaderFrame.SlideIn();

				// Cleared so later appearances or size changes leave the frames in place.
				_needsToPlayAnimation = false;
			}
		}
	}
}
