/*
 * Gives the bottle stats page two tooltip templates, each built by passing a resource string to
 * CreateToolTipTemplate.
 */
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Bottle
{
	public partial class BottleStatsView : BasePageView
	{
		/// <summary>
		/// Expression-bodied, so each read calls CreateToolTipTemplate again instead of reusing one
		/// template.
		/// </summary>
		private DataTemplate BothToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesBoth);

		/// <summary>
		/// Same pattern as above, with a different resource string.
		/// </summary>
		private DataTemplate TotalDrunkToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesTotalDrunk);
    }
}
