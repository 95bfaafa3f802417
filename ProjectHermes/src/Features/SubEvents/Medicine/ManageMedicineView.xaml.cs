/*
 * Code-behind for a medicine page that, on Android, slides its header and details frames in from
 * off-screen the first time it appears, then focuses the medicine autocomplete when not editing.
 * OnSizeAllocated parks the frames off-screen while the animation flag is set, and OnAppearing
 * plays the animations and clears it, so later appearances skip both.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using ProjectHermes.Resources;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Features.Common.Profile;
using Syncfusion.SfAutoComplete.XForms;
using Sharpnado.MaterialFrame;
using ProjectHermes.Features.SubEvents.Common;
using Syncfusion.XForms.TextInputLayout;
using ProjectHermes.Features.Common.Images;
using Sharpnado.Shades;
using VelriVik.Mobile.Common.Shared.Effects;
using VelriVik.Mobile.Common.Shared.Controls;
using ProjectHermes.Infrastructure.Controls;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.ExtensionMethods;

namespace ProjectHermes.Features.SubEvents.Medicine
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ManageMedicineView : BasePageView
	{
		public ManageMedicineView ()
		{
			_needsToPlayAnimation = true;
			InitializeComponent ();
			this.SetDynamicResource (NavigationPage.IconColorProperty, "ColoredBackgroundTextColor");
		}

		bool _needsToPlayAnimation;
		
		protected override void OnSizeAllocated (double width, double height)
		{
			if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android) {
				// Offsets come from the Page element's size, not the width and height arguments,
				// placing the frames one full page height below and one page width to the right.
				DetailsFrame.TranslationY = Page.Height;
				HeaderFrame.TranslationX = Page.Width;
			}

			base.OnSizeAllocated (width, height);

		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			if (this._needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android) {
				this.DetailsFrame.SlideUp (600, null, "Slide Up");
				this.HeaderFrame.SlideIn (600, null, "Slide In");
				this.SaveButton.ScaleOut (600, null, "Scale Out");
				this._needsToPlayAnimation = false;
			}

			if(BindingContext is ManageMedicineViewModel viewModel) {
				// On Android focus waits one second, past the 600 ms animations.
				if (DeviceInfo.Platform == DevicePlatform.Android)
					await Task.Delay (1000);

				// Focus is requested only for new entries.
				if(!viewModel.IsEditing) 
					this.MedicineAutoComplete?.Focus();

			}
		}
	}
}
