/*
 * Whenever the page's binding context is replaced, it subscribes the page's property-change
 * handler to the new context if that context is a BreastFeedStatsViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VelriVik.Mobile.Common.Features.Ads;
using VelriVik.Mobile.Common.Features.InAppPurchase;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using ProjectHermes.Resources;

namespace ProjectHermes.Features.Stats.SubEvents.BreastFeed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreastFeedStatsView : BasePageView
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context or any other type fails the pattern match, so no handler is attached.
            if (BindingContext is BreastFeedStatsViewModel statsModel)
            {
                statsModel.PropertyChanged += StatsModel_PropertyChanged;
            }
        }
    }
}
