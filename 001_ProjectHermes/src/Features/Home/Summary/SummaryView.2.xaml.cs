using ProjectHermes.Features.Home.Summary.Models;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView : CustomContentView
    {
        #region Variables

        #endregion

        public SummaryView()
        {
            InitializeComponent();

            // This replaces whatever content InitializeComponent set from the XAML, so the layout
            // built here is the only one shown.
            Content = CreateSummaryLayout();
        }

        private View CreateSummaryLayout()
        {
            // One converter instance is reused by every binding below that needs the negated
            // value.
            var invertedBoolConverter = new InvertedBoolConverter();

            // Shown while no child has been added yet
            var addChildButton = new Button();
            // The path is resolved against the BindingContext the view inherits, so it expects a
            // SummaryViewModel there.
            addChildButton.SetBinding(Button.CommandProperty, nameof(SummaryViewModel.AddChildCommand));
            var noChildrenLayout = new StackLayout { Children = { addChildButton } };
            // This pairs with the HasChildren binding on summaryLayout, so exactly one of the two
            // layouts is visible at a time.
            noChildrenLayout.SetBinding(IsVisibleProperty, nameof(SummaryViewModel.HasChildren), converter: invertedBoolConverter);

            // Today's totals per activity
            var viewTimelineButton = new Button();
            viewTimelineButton.SetBinding(Button.CommandProperty, nameof(SummaryViewModel.ViewFullTimelineCommand));

            var totalsLayout = new StackLayout
            {
                Children =
                {
                    CreateTotalLabel("DailySummary.TotalDiaperEvents"),
                    CreateTotalLabel("DailySummary.TotalBottleEvents"),
                    CreateTotalLabel("DailySummary.TotalFeedingEvents"),
                    CreateTotalLabel("DailySummary.TotalSleepEvents"),
                    CreateTotalLabel("DailySummary.TotalBreastFeedEvents"),
                    CreateTotalLabel("DailySummary.TotalMedicineEvents"),
                    CreateTotalLabel("DailySummary.TotalTemperatureEvents"),
                    CreateTotalLabel("DailySummary.TotalPumpEvents"),
                    CreateTotalLabel("DailySummary.TotalBathEvents")
                }
            };
            // Together with noEventsLayout, this shows either today's totals or the empty state.
            // Both read the same DailySummary.HasEvents value.
            totalsLayout.SetBinding(IsVisibleProperty, "DailySummary.HasEvents");

            var noEventsLayout = new StackLayout();
            noEventsLayout.SetBinding(IsVisibleProperty, "DailySummary.HasEvents", converter: invertedBoolConverter);

            // Activities still running and recent activities
            var inProgressEventsView = new CollectionView();
            inProgressEventsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SummaryViewModel.InProgressEvents));

            var eventSummariesView = new CollectionView();
            eventSummariesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SummaryViewModel.EventSummaries));

            // Latest measurements of the child
            var measurementsLayout = new StackLayout
            {
                Children =
                {
                    CreateMeasurementView("ChildSummary.CurrentWeight"),
                    CreateMeasurementView("ChildSummary.CurrentHeight"),
                    CreateMeasurementView("ChildSummary.CurrentHeadCircumference")
                }
            };
            measurementsLayout.SetBinding(IsVisibleProperty, nameof(SummaryViewModel.HasChildren));

            var summaryLayout = new StackLayout
            {
                Children =
                {
                    viewTimelineButton,
                    totalsLayout,
                    noEventsLayout,
                    inProgressEventsView,
                    eventSummariesView,
                    measurementsLayout
                }
            };
            summaryLayout.SetBinding(IsVisibleProperty, nameof(SummaryViewModel.HasChildren));

            // A ScrollView wraps everything because the totals, both lists and the measurements
            // can be taller than the screen.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { noChildrenLayout, summaryLayout }
                }
            };
        }

        /// <summary>
        /// The path is a dotted binding path such as "DailySummary.TotalBathEvents", so a renamed
        /// property shows as an empty label rather than a build error.
        /// </summary>
        private static Label CreateTotalLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private static View CreateMeasurementView(string path)
        {
            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, path);

            var tapGesture = new TapGestureRecognizer();
            // The gesture inherits the layout's BindingContext, so every measurement tap invokes
            // the same view model command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SummaryViewModel.ViewFilteredEventsCommand));

            var layout = new StackLayout { Children = { valueLabel } };
            // The tap is attached to the layout rather than the label, so the whole row is
            // tappable.
            layout.GestureRecognizers.Add(tapGesture);
            return layout;
        }
    }
}
