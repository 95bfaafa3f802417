using Sharpnado.MaterialFrame;
using VelriVik.Mobile.Common.Shared.Behaviours;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home.Summary
{
    public partial class SummaryView : CustomContentView
    {
        /// <summary>
        /// Builds a fixed 123x123 tile whose binding context is one summary item; every content
        /// binding is OneTime, so a changed item value is not redrawn unless the item is rebound.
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
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var tappedBehavior = new TappedBehavior
            {
                AnimationEndValue = 0.9,
                AnimationType = AnimationType.ScaleBackAndForth,
                Duration = (int)Resources["DefaultButtonTappedDuration"]
            };
            // Page is read once when the template is created and the binding is OneTime, so Page
            // must already be set and its BindingContext must expose ViewFilteredEventsCommand
            // then.
            tappedBehavior.SetBinding(TappedBehavior.CommandProperty, new Binding
            {
                Source = Page,
                Path = "BindingContext.ViewFilteredEventsCommand",
                Mode = BindingMode.OneTime
            });
            // With no Source this resolves against the tile's own item, so the command receives
            // that item's EventType as the filter.
            tappedBehavior.SetBinding(TappedBehavior.CommandParameterProperty, new Binding
            {
                Path = "EventType"
            });
            grid.Behaviors.Add(tappedBehavior);

            var frame = new MaterialFrame();
            Grid.SetRow(frame, 0);
            // Spanning all three rows puts the frame behind the labels; it is added to the grid
            // before them so it draws underneath.
            Grid.SetRowSpan(frame, 3);
            frame.SetDynamicResource(VisualElement.StyleProperty, "SummaryMaterialFrame");

            // The inner frame clips the gradient to the rounded material frame.
            var controlImageframe = new Frame
            {
                Style = (Style)Resources["ClippingMaterialFrame"]
            };

            var backgroundImage = new MagicGradients.GradientView();
            // The gradient's whole Style comes from the event type through the converter, so each
            // event type needs a matching style there.
            backgroundImage.SetBinding(VisualElement.StyleProperty, new Binding
            {
                Mode = BindingMode.OneTime,
                Converter = (IValueConverter)Resources["EventTypeToGradientConverter"],
                Path = "EventType"
            });

            controlImageframe.Content = backgroundImage;
            frame.Content = controlImageframe;
            grid.Children.Add(frame);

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
