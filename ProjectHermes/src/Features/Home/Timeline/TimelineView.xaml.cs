/*
 * Keeps the timeline's carousel in step with scroll-to-date messages while the view is on screen.
 * Appearing subscribes this view to the messaging center and asks the view model to register its
 * own subscriptions, and disappearing undoes both.
 */
using DryIoc;
using ProjectHermes.Features.Home.Timeline.Messages;
using ProjectHermes.Features.Home.Timeline.Models;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelineView : CustomContentView
    {
        public TimelineView()
        {
            InitializeComponent();
        }

        protected override void OnViewAppeared()
        {
            // A null source means a message from any TimelineViewModel sender scrolls the view.
            App.Container.Resolve<IMessagingCenter>(IfUnresolved.Throw).Subscribe<TimelineViewModel, ScrollToTimelineDateMessage>(this, Constants.Messages.ScrollToTimelineDate, (model, message) =>
            {
                ScrollToDate(message.Date);
            }, null);

            (BindingContext as TimelineViewModel)?.RegisterMessageSubscriptions();
        }

        protected override void OnViewDisappeared()
        {
            // Subscriber, sender type and message key must match the appear-time subscription, or
            // the handler stays registered.
            App.Container.Resolve<IMessagingCenter>(IfUnresolved.Throw).Unsubscribe<TimelineViewModel, ScrollToTimelineDateMessage>(this, Constants.Messages.ScrollToTimelineDate);

            (BindingContext as TimelineViewModel)?.UnregisterMessageSubscriptions();
        }

        private void ScrollToDate(DateTime date)
        {
            if (BindingContext is TimelineViewModel viewModel)
            {
                // The message's time of day is dropped, so 14:30 on a day matches the summary
                // whose Date is that day's midnight. With no match, the position stays unchanged.
                var selectedDay = viewModel.DailySummaries.FirstOrDefault(x => x.Date == date.Date);

                if (selectedDay is not null)
                {
                    DailySummariesCollectionView.CurrentIndex = viewModel.DailySummaries.IndexOf(selectedDay);
                }
            }
        }
    }
}
