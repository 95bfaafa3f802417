using ProjectHermes.Common.Representations.Enums;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;
namespace ProjectHermes.Features.SubEvents.Diaper
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageDiaperView : BasePageView
	{
		/// <summary>
		/// Page for adding, editing or deleting a diaper change; all behaviour lives in
		/// ManageDiaperViewModel.
		/// </summary>
		public ManageDiaperView ()
		{
			InitializeComponent ();
		}
	}
}
