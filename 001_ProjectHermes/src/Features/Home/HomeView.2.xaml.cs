using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Sharpnado.Shades;
using Sharpnado.Tabs;
using Syncfusion.XForms.PopupLayout;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Home.Controls;

namespace ProjectHermes.Features.Home
{
    public partial class HomeView : BasePageView
    {
        /// <summary>
        /// Tab order must match the switcher children order; the centre add button sits at tab
        /// index 2, between timeline and statistics.
        /// </summary>
        private void InitializeComponent()
        {
            RootView = this;
            SetDynamicResource(TemplatedPage.ControlTemplateProperty, "FullGradientPage");

            var profileToolbar = new ProfileToolbar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            profileToolbar.SetBinding(ProfileToolbar.ChildrenCollectionProperty, "Children");
            profileToolbar.SetBinding(ProfileToolbar.CurrentChildProperty, "SelectedChild", BindingMode.TwoWay);
            profileToolbar.SetBinding(ProfileToolbar.HasPremiumAccessProperty, "HasPremiumAccess");
            profileToolbar.SetBinding(ProfileToolbar.SASTokenProperty, "SASToken");
            profileToolbar.SetValue(ProfileToolbar.ShowSyncIconProperty, true);
            profileToolbar.SetDynamicResource(ProfileToolbar.TextColorProperty, "TextColor");
            NavigationPage.SetTitleView(this, profileToolbar);

            var bottomTabStyle = new Style(typeof(BottomTabItem));
            bottomTabStyle.Setters.Add(new Setter { Property = BottomTabItem.IsTextVisibleProperty, Value = false });
            bottomTabStyle.Setters.Add(new Setter { Property = TabItem.SelectedTabColorProperty, Value = new DynamicResource("SecondaryColor") });
            bottomTabStyle.Setters.Add(new Setter { Property = BottomTabItem.UnselectedIconColorProperty, Value = new DynamicResource("TextColor") });
            bottomTabStyle.Setters.Add(new Setter { Property = BottomTabItem.IconSizeProperty, Value = 25d });
            Resources.Add("BottomTabStyle", bottomTabStyle);

            var lightBottomShadow = new SingleShadeExtension
            {
                BlurRadius = 10d,
                Opacity = 0.2d,
                Offset = new Point(8, 0),
                Color = Color.Black
            };
            Resources.Add("LightBottomShadow", ((IMarkupExtension<ReadOnlyCollection<Shade>>)lightBottomShadow).ProvideValue(null));

            MainGrid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 35, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var popupLayout = new SfPopupLayout();
            popupLayout.SetBinding(SfPopupLayout.IsOpenProperty, "IsNewEventSelectionOpen");

            var popupView = new PopupView
            {
                WidthRequest = 320d,
                HeightRequest = 475d
            };
            popupView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            popupView.SetValue(PopupView.AnimationModeProperty, Syncfusion.XForms.PopupLayout.AnimationMode.SlideOnTop);
            popupView.SetValue(PopupView.ShowFooterProperty, false);
            popupView.SetValue(PopupView.ShowHeaderProperty, false);

            var popupStyle = new PopupStyle();
            ((IDynamicResourceHandler)popupStyle).SetDynamicResource(PopupStyle.BorderColorProperty, "BackgroundColor");
            popupStyle.BorderThickness = 0;
            popupStyle.CornerRadius = 35;
            popupView.SetValue(PopupView.PopupStyleProperty, popupStyle);

            var popupTemplate = new DataTemplate();
            var popupTemplateLoader = new NewEventPopupTemplate
            {
                parentValues = new object[] { popupTemplate, popupView, popupLayout, MainGrid, this },
                root = this
            };
            ((IDataTemplate)popupTemplate).LoadTemplate = popupTemplateLoader.LoadDataTemplate;
            popupView.SetValue(PopupView.ContentTemplateProperty, popupTemplate);
            popupLayout.SetValue(SfPopupLayout.PopupViewProperty, popupView);
            MainGrid.Children.Add(popupLayout);

            Switcher = new ViewSwitcher
            {
                Animate = true
            };
            Grid.SetRow(Switcher, 0);
            Switcher.SetBinding(ViewSwitcher.SelectedIndexProperty, "SelectedViewModelIndex", BindingMode.TwoWay);

            var summaryView = new CustomLazyView<Summary.SummaryViewModel>();
            summaryView.SetValue(AbstractLazyView.AnimateProperty, true);
            Switcher.Children.Add(summaryView);
            var timelineView = new CustomLazyView<Timeline.TimelineViewModel>();
            timelineView.SetValue(AbstractLazyView.AnimateProperty, true);
            Switcher.Children.Add(timelineView);
            var statsView = new CustomLazyView<ProjectHermes.Features.Stats.StatsHomeViewModel>();
            statsView.SetValue(AbstractLazyView.AnimateProperty, true);
            Switcher.Children.Add(statsView);
            var settingsView = new CustomLazyView<ProjectHermes.Features.Settings.SettingsViewModel>();
            settingsView.SetValue(AbstractLazyView.AnimateProperty, true);
            Switcher.Children.Add(settingsView);
            MainGrid.Children.Add(Switcher);

            var tabHost = new TabHostView
            {
                WidthRequest = 600d,
                HeightRequest = 50d,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(tabHost, 1);
            tabHost.SetDynamicResource(TabHostView.BackgroundColorProperty, "BackgroundColor");
            tabHost.SetValue(Shadows.CornerRadiusProperty, 0);
            tabHost.Shades = (IEnumerable<Shade>)Resources["LightBottomShadow"];
            tabHost.SetBinding(TabHostView.SelectedIndexProperty, new Binding("SelectedIndex", BindingMode.TwoWay, source: Switcher));

            var summaryTab = new ScalingBottomTabItem();
            summaryTab.SetDynamicResource(VisualElement.StyleProperty, "BottomTabStyle");
            summaryTab.SetValue(BottomTabItem.IconImageSourceProperty, new FontImageSource { FontFamily = "IconFont", Glyph = "\uE928" });
            tabHost.Tabs.Add(summaryTab);

            var timelineTab = new ScalingBottomTabItem();
            timelineTab.SetDynamicResource(VisualElement.StyleProperty, "BottomTabStyle");
            timelineTab.SetValue(BottomTabItem.IconImageSourceProperty, new FontImageSource { FontFamily = "IconFont", Glyph = "\uE910" });
            tabHost.Tabs.Add(timelineTab);

            var newEventButton = new TabButton();
            newEventButton.SetDynamicResource(TabButton.ButtonBackgroundColorProperty, "SecondaryColor");
            newEventButton.SetValue(TabButton.ButtonCircleSizeProperty, 45d);
            newEventButton.SetValue(TabButton.ButtonPaddingProperty, new Thickness(13));
            newEventButton.CornerRadius = Device.RuntimePlatform == Device.Android ? 30 : Device.RuntimePlatform == Device.iOS ? 23 : 0;
            newEventButton.Scale = 1.3d;
            newEventButton.TranslationY = -6d;
            newEventButton.SetBinding(TabButton.TapCommandProperty, "ShowSubEventPopupCommand");
            newEventButton.SetValue(TabButton.IconImageSourceProperty, new FontImageSource
            {
                FontFamily = "IconFont",
                Glyph = "\uE929",
                Size = 30d,
                Color = Color.White
            });
            tabHost.Tabs.Add(newEventButton);

            var statsTab = new ScalingBottomTabItem();
            statsTab.SetDynamicResource(VisualElement.StyleProperty, "BottomTabStyle");
            statsTab.SetValue(BottomTabItem.IconImageSourceProperty, new FontImageSource { FontFamily = "IconFont", Glyph = "\uE914" });
            tabHost.Tabs.Add(statsTab);

            var settingsTab = new ScalingBottomTabItem();
            settingsTab.SetDynamicResource(VisualElement.StyleProperty, "BottomTabStyle");
            settingsTab.SetValue(BottomTabItem.IconImageSourceProperty, new FontImageSource { FontFamily = "IconFont", Glyph = "\uE927" });
            var loggedOutBadge = new BadgeView
            {
                Margin = new Thickness(0, 0, 15, 15)
            };
            loggedOutBadge.SetBinding(VisualElement.IsVisibleProperty, "IsLoggedOut");
            loggedOutBadge.SetDynamicResource(VisualElement.BackgroundColorProperty, "BadgeColor");
            loggedOutBadge.SetBinding(BadgeView.ShowIndicatorProperty, "IsLoggedOut");
            settingsTab.SetValue(TabItem.BadgeProperty, loggedOutBadge);
            tabHost.Tabs.Add(settingsTab);

            MainGrid.Children.Add(tabHost);
            Content = MainGrid;
        }
    }
}
