/*
 * While visible, the page listens for scroll-to-date messages from FilteredTimelineViewModel and
 * scrolls its events list so that day's summary sits at the top. It subscribes on appearing and
 * unsubscribes on disappearing, so messages only act while the page is on screen.
 */
using System;
using System.Linq;
using DryIoc;
using Xamarin.Forms.Xaml;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Home.Timeline.Messages;
using ProjectHermes.Features.Home.Timeline.Models;
using ProjectHermes.Resources;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilteredTimelineView
    {
        #region Constructors

        public FilteredTimelineView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription is keyed on this page, the two type arguments and the message name,
            // and unsubscribing must use the same three.
            App.Container.Resolve<IMessagingCenter>().Subscribe<FilteredTimelineViewModel, ScrollToTimelineDateMessage>(this, "ScrollToTimelineDate", (model, message) => { this.ScrollToDate(message.Date); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.Container.Resolve<IMessagingCenter>().Unsubscribe<FilteredTimelineViewModel, ScrollToTimelineDateMessage>(this, "ScrollToTimelineDate");
        }

        void ScrollToDate(DateTime date)
        {
            if (this.BindingContext is FilteredTimelineViewModel model)
            {
                // The time of day is dropped from the requested date only, so 14:30 on a day
                // matches a summary whose Date is that day at midnight.
                FilteredTimelineDailySummary summary = model.FilteredSummaries.FirstOrDefault(x => x.Date == date.Date);
                // A day with no summary leaves the scroll position unchanged; otherwise it scrolls
                // without animation.
                if (summary != null)
                    this.FilteredEventsCollectionView.ScrollTo(summary, -1, ScrollToPosition.Start, false);
            }
        }

        #endregion
    }
}
