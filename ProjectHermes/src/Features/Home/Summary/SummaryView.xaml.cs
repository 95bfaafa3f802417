/*
 * Builds the home summary screen in code and binds it to the SummaryViewModel found in
 * BindingContext. The constructor loads the XAML resources, then replaces Content with a scroll
 * view whose sections switch on HasChildren and DailySummary.HasEvents. Event summary cards use a
 * DataTemplate built in code. Taps on cards and on measurement rows both go to
 * ViewFilteredEventsCommand, with an event type as the parameter. The view registers the view
 * model's message subscriptions again each time it appears and removes them when it disappears.
 */
using System;
using System.Windows.Input;

using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Resources;

using Sharpnado.MaterialFrame;

using VelriVik.Mobile.Common.Shared.Behaviours;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView : CustomContentView
    {
        #region Public Properties
        public ICommand PlayCommand { get; private set; }
        #endregion

        public SummaryView()
        {
            // This must run before CreateSummaryLayout, because that method reads
            // Resources["InProgressEventTemplate"], which comes from the XAML, and the lookup
            // would fail on an empty dictionary.
            InitializeComponent();

            // Whatever content the XAML declared is replaced here, so only the resources from
            // InitializeComponent are kept.
            Content = CreateSummaryLayout();
        }

        protected override void OnViewAppeared()
        {
            if (BindingContext is SummaryViewModel viewModel)
            {
                // Unregistering first means a view that appears several times keeps one set of
                // subscriptions instead of adding another set on each appearance.
                viewModel.UnregisterMessageSubscriptions();
                viewModel.RegisterMessageSubscriptions();
            }
        }

        protected override void OnViewDisappeared()
        {
            if (BindingContext is SummaryViewModel viewModel)
            {
                // Once the view is off screen, the view model stops reacting to messages until
                // OnViewAppeared registers it again.
                viewModel.UnregisterMessageSubscriptions();
            }
        }

        private View CreateSummaryLayout()
        {
            // One converter instance is shared by both inverted bindings below.
            var invertedBoolConverter = new InvertedBoolConverter();

            // Shown while no child has been added yet
            var addChildButton = new Button { Text = MobileResources.AddChild };
            addChildButton.SetBinding(Button.CommandProperty, nameof(SummaryViewModel.AddChildCommand));
            var noChildrenLayout = new StackLayout { Children = { addChildButton } };
            // The inverted binding makes this the opposite of summaryLayout: when HasChildren is
            // false only the add-child button shows, and when it is true only the summary shows.
            noChildrenLayout.SetBinding(IsVisibleProperty, nameof(SummaryViewModel.HasChildren), converter: invertedBoolConverter);

            // Today's totals per activity
            var viewTimelineButton = new Button { Text = MobileResources.DailySummary };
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
            // The totals and noEventsLayout bind the same HasEvents flag with opposite results, so
            // one of the two is always visible.
            totalsLayout.SetBinding(IsVisibleProperty, "DailySummary.HasEvents");

            var noEventsLayout = new StackLayout { Children = { new Label { Text = MobileResources.NoDailySummaryEvents } } };
            noEventsLayout.SetBinding(IsVisibleProperty, "DailySummary.HasEvents", converter: invertedBoolConverter);

            // Activities still running and recent activities
            var inProgressEventsView = new CollectionView();
            inProgressEventsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SummaryViewModel.InProgressEvents));
            // This template is looked up in the XAML resources, while the event summary list below
            // uses a template built in code.
            inProgressEventsView.ItemTemplate = (DataTemplate)Resources["InProgressEventTemplate"];

            var eventSummariesView = new CollectionView();
            eventSummariesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SummaryViewModel.EventSummaries));
            // Each item in EventSummaries becomes the BindingContext of one card made by
            // LoadDataTemplate.
            eventSummariesView.ItemTemplate = LoadDataTemplate();

            // Latest measurements of the child
            var measurementsLayout = new StackLayout
            {
                Children =
                {
                    CreateMeasurementView("ChildSummary.CurrentWeight", typeof(WeightEvent)),
                    CreateMeasurementView("ChildSummary.CurrentHeight", typeof(HeightEvent)),
                    CreateMeasurementView("ChildSummary.CurrentHeadCircumference", typeof(HeadCircumferenceEvent))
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
            // The measurements inside also bind HasChildren, so they follow the same flag as this
            // parent.
            summaryLayout.SetBinding(IsVisibleProperty, nameof(SummaryViewModel.HasChildren));

            // Both sections are stacked in one ScrollView, and the HasChildren bindings decide
            // which one is visible.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { noChildrenLayout, summaryLayout }
                }
            };
        }

        /// <summary>
        /// The path is resolved against the inherited BindingContext. For example,
        /// "DailySummary.TotalDiaperEvents" reads the view model's DailySummary and then its
        /// TotalDiaperEvents.
        /// </summary>
        private static Label CreateTotalLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Each measurement row shows a bound value and sends a fixed Type when tapped. For
        /// example, tapping the weight row passes typeof(WeightEvent).
        /// </summary>
        private static View CreateMeasurementView(string path, Type eventType)
        {
            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, path);

            var tapGesture = new TapGestureRecognizer { CommandParameter = eventType };
            // The gesture inherits the layout's BindingContext, so every measurement tap invokes
            // the same view model command, with the measurement's event type as the filter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SummaryViewModel.ViewFilteredEventsCommand));

            var layout = new StackLayout { Children = { valueLabel } };
            layout.GestureRecognizers.Add(tapGesture);
            return layout;
        }

        /// <summary>
        /// The factory runs once for each card the CollectionView creates. Each card is a 123 by
        /// 123 grid with rows sized auto, star and auto: the icon goes in the first row, the last
        /// event time fills the middle row, and the details go in the last row. Every unqualified
        /// path binds against the summary item.
        /// </summary>
        internal DataTemplate LoadDataTemplate()
        => new DataTemplate(() =>
        {
            var grid = new Grid

            {
                WidthRequest = 123,
                HeightRequest = 123,
                Margin = new Thickness(5, 5, 5, 5),
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = GridLength.Auto } },
            };
            // "IsVisible" is read from the item, not the view model, so each item decides whether
            // its card shows.
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var tappedBehavior = new TappedBehavior
            {
                AnimationEndValue = 0.9,
                AnimationType = AnimationType.ScaleBackAndForth,
                Duration = (int)Application.Current.Resources["DefaultButtonTappedDuration"]
            };
            // The card's BindingContext is the item, so the command is taken from the Page
            // source's BindingContext instead. Because the binding is OneTime, the command is read
            // once when the card is created and is not updated if that context changes later.
            tappedBehavior.SetBinding(TappedBehavior.CommandProperty, new Binding
            {
                Source = Page,
                Path = "BindingContext.ViewFilteredEventsCommand",
                Mode = BindingMode.OneTime
            });
            // This binding has no Source, so EventType comes from the item. The card therefore
            // filters the same way a measurement row does, using its own event type.
            tappedBehavior.SetBinding(TappedBehavior.CommandParameterProperty, new Binding
            {
                Path = "EventType"
            });
            grid.Behaviors.Add(tappedBehavior);

            var frame = new MaterialFrame();
            // Row 0 with a span of 3 makes the frame a background behind all three rows. The
            // labels are added after it, so they are drawn on top of it.
            Grid.SetRow(frame, 0);
            Grid.SetRowSpan(frame, 3);
            frame.SetDynamicResource(VisualElement.StyleProperty, "SummaryMaterialFrame");

            var controlImageframe = new Frame
            {
                Style = (Style)Application.Current.Resources["ClippingMaterialFrame"]
            };

            var backgroundImage = new MagicGradients.GradientView();
            // The converter from the application resources turns the item's EventType into a
            // gradient style, so each event type gets its own background. Being OneTime, it is not
            // recalculated if EventType changes.
            backgroundImage.SetBinding(VisualElement.StyleProperty, new Binding
            {
                Mode = BindingMode.OneTime,
                Converter = (IValueConverter)Application.Current.Resources["EventTypeToGradientConverter"],
                Path = "EventType"
            });

            controlImageframe.Content = backgroundImage;
            frame.Content = controlImageframe;
            grid.Children.Add(frame);

            // The text is rendered with IconFont, so the bound EventImage text is displayed as an
            // icon glyph rather than as readable words.
            var eventImageLabel = new Label
            {
                Margin = new Thickness(7, 7, 7, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "IconFont",
                FontSize = 36
            };
            Grid.SetRow(eventImageLabel, 0);
            eventImageLabel.SetDynamicResource(Label.TextColorProperty, "ColoredBackgroundTextColor");
            eventImageLabel.SetBinding(Label.TextProperty, new Binding
            {
                Mode = BindingMode.OneTime,
                Path = "EventImage"
            });
            grid.Children.Add(eventImageLabel);

            var lastEventTimeLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Padding = new Thickness(0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            // The middle row has the star height, so the last event time takes whatever vertical
            // space the icon and details rows leave over.
            Grid.SetRow(lastEventTimeLabel, 1);
            lastEventTimeLabel.SetDynamicResource(Label.TextColorProperty, "ColoredBackgroundTextColor");
            lastEventTimeLabel.SetBinding(Label.TextProperty, new Binding
            {
                Mode = BindingMode.OneTime,
                Path = "ReadableLastEventTime"
            });
            grid.Children.Add(lastEventTimeLabel);

            var lastEventDetailsLabel = new Label
            {
                Margin = new Thickness(8, 2, 8, 8),
                Padding = new Thickness(0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "IconFont",
                FontSize = 13
            };
            // The details also use IconFont, so glyphs inside LastEventDetails are drawn as icons
            // next to the bold text.
            Grid.SetRow(lastEventDetailsLabel, 2);
            lastEventDetailsLabel.SetDynamicResource(Label.TextColorProperty, "ColoredBackgroundTextColor");
            lastEventDetailsLabel.SetBinding(Label.TextProperty, new Binding
            {
                Mode = BindingMode.OneTime,
                Path = "LastEventDetails"
            });
            grid.Children.Add(lastEventDetailsLabel);

            return grid;
        });
    }
}
