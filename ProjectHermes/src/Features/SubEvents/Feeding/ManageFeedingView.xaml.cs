using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Feeding
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageFeedingView : BasePageView
	{
		public ManageFeedingView()
		{
			// Set before InitializeComponent so the first OnAppearing plays the entrance
			// animation.
			_needsToPlayAnimation = true;

			InitializeComponent();

			this.SetDynamicResource(NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
		}

		private bool _needsToPlayAnimation;

		protected override void OnSizeAllocated(double width, double height)
		{
			// Android only: park both frames off-screen on each size pass until the entrance
			// animation has played, so it starts from outside the page; Page is the x:Name of this view.
			if (DeviceInfo.Platform == DevicePlatform.Android && _needsToPlayAnimation)
			{
				DetailsFrame.TranslationY = Page.Height;
				HeaderFrame.TranslationX = Page.Width;
			}
			
			base.OnSizeAllocated(width, height);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			#region PlayEntranceAnimation

			// The flag is cleared only on Android, so other platforms never animate and the frames
			// keep their normal position.
			if (_needsToPlayAnimation)
			{
				if (DeviceInfo.Platform == DevicePlatform.Android)
				{
					//This fixes a bug where TranslationX and TranslationY are buggy in Android
					//While it doesn't look like it this does actually slide up/in from the correct spot
					DetailsFrame.SlideUp(600);
					HeaderFrame.SlideIn(600);
					SaveButton.ScaleOut(600);

					_needsToPlayAnimation = false;
				}
			}

			#endregion PlayEntranceAnimation

			if (BindingContext is ManageFeedingViewModel viewModel)
			{
				#region FocusOnEntry

				if (DeviceInfo.Platform == DevicePlatform.Android)
				{
					//There is a weird android bug where it will appear and the focus if we call it immediately
					//This requires a brief delay before it will actually focus
					await Task.Delay(1000);
				}

				// Only new entries get keyboard focus on the food box; when editing, focus is left
				// alone.
				if (viewModel.IsEditing == false)
				{
					FoodAutoComplete.Focus();
				}

				#endregion FocusOnEntry
			}
		}
	}
}
