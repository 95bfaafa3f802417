using MagicGradients;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Home.Controls;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Models.DataStore;
using ProjectHermes.Resources;
using ProjectHermes.Tools.Attributes;
using ProjectHermes.Tools.Extensions;
using ProjectHermes.Tools.Helpers;
using Sharpnado.MaterialFrame;
using VelriVik.Mobile.Common.Shared.Behaviours;
using VelriVik.Mobile.Common.Shared.Constants;
using VelriVik.Mobile.Common.Shared.Extensions;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home
{
    [
        XamlCompilation(XamlCompilationOptions.Compile),
    ]
    public partial class HomeView : BasePageView
    {
        private DataTemplate CreateSubEventTemplate()
        {
            // Each tile is a 100x100 grid holding the gradient frame with the icon label drawn on
            // top of it.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    WidthRequest = 100,
                    HeightRequest = 100,
                    IsClippedToBounds = true,
                };

                // The casts to int, Style and IValueConverter throw if the resource has another
                // type.
                var tappedBehavior = new TappedBehavior
                {
                    Duration = (int)GetStaticResource("DefaultButtonTappedDuration"),
                };
                // On tap the tile scales down to 90% of its size.
                tappedBehavior.SetValue(TappedBehavior.AnimationEndValueProperty, 0.9);
                tappedBehavior.SetValue(TappedBehavior.AnimationTypeProperty, AnimationType.Scale);
                // The tile's binding context is the item, so the command is taken from the named
                // root view. This relies on RootView existing when the template is created.
                tappedBehavior.SetBinding(
                    TappedBehavior.CommandProperty,
                    new Binding("BindingContext.CreateSubEventCommand", BindingMode.OneTime, source: this.FindByName<Element>("RootView")));
                // The item's Value is passed to the command and also drives the gradient and icon
                // converters.
                tappedBehavior.SetBinding(TappedBehavior.CommandParameterProperty, new Binding("Value"));
                grid.Behaviors.Add(tappedBehavior);

                var materialFrame = new MaterialFrame
                {
                    Style = (Style)GetStaticResource("AcrylicMaterialFrame"),
                    Padding = 0,
                };
                // Other platforms keep the elevation set by the style.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    materialFrame.Elevation = 10;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    materialFrame.Elevation = 15;
                }

                var gradientView = new GradientView();
                // OneTime binding: changing Value later does not restyle an existing tile.
                gradientView.SetBinding(
                    GradientView.StyleProperty,
                    new Binding("Value", BindingMode.OneTime, (IValueConverter)GetStaticResource("EventTypeToGradientConverter")));

                // The inner frame's style clips the gradient to the frame's shape.
                materialFrame.Content = new Frame
                {
                    Style = (Style)GetStaticResource("ClippingMaterialFrame"),
                    Content = gradientView,
                };
                grid.Children.Add(materialFrame);

                var iconLabel = new Xamarin.Forms.Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = "IconFont",
                    FontSize = 40,
                };
                // Dynamic resource, so the icon colour follows theme changes.
                iconLabel.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "ColoredBackgroundTextColor");
                iconLabel.SetBinding(
                    Xamarin.Forms.Label.TextProperty,
                    new Binding("Value", BindingMode.OneTime, (IValueConverter)GetStaticResource("EventTypeToIconConverter")));
                grid.Children.Add(iconLabel);

                return grid;
            });
        }

        private object GetStaticResource(string key)
        {
            // Page-level resources take precedence over application resources. An unknown key
            // falls through to the application dictionary indexer, which throws rather than
            // returning null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Xamarin.Forms.Application.Current.Resources[key];
        }
	}
}
