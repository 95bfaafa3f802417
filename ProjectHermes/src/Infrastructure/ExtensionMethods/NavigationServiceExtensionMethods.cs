/*
 * Maps each sub-event model type to the view model page that edits it, then navigates there
 * through the navigation service. NavigateToExistingSubEvent passes the event instance as
 * navigation data so the page can load it. NavigateToNewSubEvent passes no data, so the page has
 * no event to load. Both methods cover the same twelve event types, so a new sub-event type needs
 * a branch in each.
 */
using System.Threading.Tasks;

using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Features.SubEvents.Bath;
using ProjectHermes.Features.SubEvents.BreastFeed;
using ProjectHermes.Features.SubEvents.Bottle;
using ProjectHermes.Features.SubEvents.Diaper;
using ProjectHermes.Features.SubEvents.Feeding;
using ProjectHermes.Features.SubEvents.HeadCircumference;
using ProjectHermes.Features.SubEvents.Height;
using ProjectHermes.Features.SubEvents.Medicine;
using ProjectHermes.Features.SubEvents.Pump;
using ProjectHermes.Features.SubEvents.Sleep;
using ProjectHermes.Features.SubEvents.Temperature;
using ProjectHermes.Features.SubEvents.Weight;

using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Infrastructure.ExtensionMethods
{
    public static class NavigationServiceExtensionMethods
    {
        /// <summary>
        /// Matching uses exact type equality, so a subclass of a listed event matches no branch. An
        /// unlisted type finishes without navigating, and a null subEvent throws at GetType before
        /// any check.
        /// </summary>
        public static async Task NavigateToExistingSubEvent(this INavigationService service, object subEvent)
        {
            // The runtime type of the instance, not its declared object type, decides the page.
            var type = subEvent.GetType();
            
            // Only one branch runs per call, and branch order does not matter because the exact
            // type tests exclude each other.
            if (type == typeof(DiaperEvent))
            {
                // The event object is handed over as the navigation data argument for the page to
                // edit.
                await service.NavigateTo<ManageDiaperViewModel>(subEvent);
            }
            else if (type == typeof(BreastFeedEvent))
            {
                await service.NavigateTo<ManageBreastFeedViewModel>(subEvent);
            }
            else if (type == typeof(SleepEvent))
            {
                await service.NavigateTo<ManageSleepViewModel>(subEvent);
            }
            else if (type == typeof(BottleEvent))
            {
                await service.NavigateTo<ManageBottleViewModel>(subEvent);
            }
            else if (type == typeof(FeedingEvent))
            {
                await service.NavigateTo<ManageFeedingViewModel>(subEvent);
            }
            else if (type == typeof(HeightEvent))
            {
                await service.NavigateTo<ManageHeightViewModel>(subEvent);
            }
            else if (type == typeof(MedicineEvent))
            {
                await service.NavigateTo<ManageMedicineViewModel>(subEvent);
            }
            else if (type == typeof(TemperatureEvent))
            {
                await service.NavigateTo<ManageTemperatureViewModel>(subEvent);
            }
            else if (type == typeof(WeightEvent))
            {
                await service.NavigateTo<ManageWeightViewModel>(subEvent);
            }
            else if (type == typeof(BathEvent))
            {
                await service.NavigateTo<ManageBathViewModel>(subEvent);
            }
            else if (type == typeof(HeadCircumferenceEvent))
            {
                await service.NavigateTo<ManageHeadCircumferenceViewModel>(subEvent);
            }
            else if (type == typeof(PumpEvent))
            {
                await service.NavigateTo<ManagePumpViewModel>(subEvent);
            }
        }

        /// <summary>
        /// Takes a Type instead of an instance because no event exists yet. A null or unlisted type
        /// matches nothing, and the returned task completes without navigating.
        /// </summary>
        public static async Task NavigateToNewSubEvent(this INavigationService service, System.Type type)
        {
            if (type == typeof(DiaperEvent))
            {
                // No data is passed, so the page has no existing event to load.
                await service.NavigateTo<ManageDiaperViewModel>();
            }
            else if (type == typeof(BreastFeedEvent))
            {
                await service.NavigateTo<ManageBreastFeedViewModel>();
            }
            else if (type == typeof(SleepEvent))
            {
                await service.NavigateTo<ManageSleepViewModel>();
            }
            else if (type == typeof(BottleEvent))
            {
                await service.NavigateTo<ManageBottleViewModel>();
            }
            else if (type == typeof(FeedingEvent))
            {
                await service.NavigateTo<ManageFeedingViewModel>();
            }
            else if (type == typeof(MedicineEvent))
            {
                await service.NavigateTo<ManageMedicineViewModel>();
            }
            else if (type == typeof(TemperatureEvent))
            {
                await service.NavigateTo<ManageTemperatureViewModel>();
            }
            else if (type == typeof(PumpEvent))
            {
                await service.NavigateTo<ManagePumpViewModel>();
            }
            else if (type == typeof(WeightEvent))
            {
                await service.NavigateTo<ManageWeightViewModel>();
            }
            else if (type == typeof(HeightEvent))
            {
                await service.NavigateTo<ManageHeightViewModel>();
            }
            else if (type == typeof(BathEvent))
            {
                await service.NavigateTo<ManageBathViewModel>();
            }
            else if (type == typeof(HeadCircumferenceEvent))
            {
                // The branch order differs from the existing-event method, but with exact type
                // checks the outcome is the same.
                await service.NavigateTo<ManageHeadCircumferenceViewModel>();
            }
        }
    }

}
