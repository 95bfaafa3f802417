/*
 * Builds the home page entirely in code: a profile toolbar as the title view, then a three-row
 * grid holding the add-activity popup, a lazily loaded view switcher, a bottom tab bar and, on
 * request, an ad banner. The tab bar's selected index is bound two-way to the switcher. The
 * switcher's index is bound two-way to the view model's SelectedViewModelIndex, so the page, the
 * tabs and the view model stay in step. The popup's content is built only when the popup needs it,
 * through two nested loader classes. The outer loader lays out a title and a wrapping list bound
 * to SubEvents, and the inner loader builds one tile per item via CreateSubEventTemplate. A banner
 * is added when HomeViewModel sends the "LoadAdvertControl" message.
 */
using DryIoc;

using MagicGradients;

using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Home.Controls;
using ProjectHermes.Resources;

using Sharpnado.MaterialFrame;
using Sharpnado.Shades;
using Sharpnado.Tabs;

using Syncfusion.XForms.PopupLayout;

using VelriVik.Mobile.Ads.Common.Shared.Renderers;
using VelriVik.Mobile.Common.Shared.Behaviours;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BasePageView
    {
        /// <summary>
        /// Set to the page in InitializeComponent and used as the binding source in
        /// CreateSubEventTemplate, so a tile whose context is a single item can still reach the
        /// page's view model.
        /// </summary>
        private HomeView RootView;
        /// <summary>
        /// Rows are star, auto and auto: the switcher goes in row 0, the tab bar in row 1 and the
        /// banner in row 2.
        /// </summary>
        private Grid MainGrid;
        /// <summary>
        /// Kept as a field so the tab host can bind its SelectedIndex directly to the switcher
        /// rather than to the view model.
        /// </summary>
        private ViewSwitcher Switcher;

        public HomeView()
        {
            // This must run before the subscription below, because the message handler adds to
            // MainGrid, which is created here.
            InitializeComponent();
            // The handler adds a new banner on every message it receives while HasPremiumAccess is
            // false.
            App.Container.Resolve<IMessagingCenter>().Subscribe<HomeViewModel>(this, "LoadAdvertControl", LoadAdvertControl);
        }

        private void LoadAdvertControl(HomeViewModel homeViewModel)
        {
            // Checked once per message, so a premium user never gets a banner added.
            if (homeViewModel.HasPremiumAccess == false)
            {
                // AdUnitId is copied once here, so a later change on the view model does not reach
                // this banner.
                var advertControl = new AdMobView { AdUnitId = homeViewModel.AdUnitId, Margin = 0d };
                // The binding has no explicit source, so it resolves against the banner's
                // inherited BindingContext; once HasPremiumAccess turns true the inverted value
                // hides the banner without removing it.
                advertControl.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HomeViewModel.HasPremiumAccess), converter: new Xamarin.CommunityToolkit.Converters.InvertedBoolConverter()));
                // Row 2 of MainGrid is the bottom row that holds the banner.
                Grid.SetRow(advertControl, 2);
                MainGrid.Children.Add(advertControl);
            }
        }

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
            var popupTemplateLoader = new AddActivityPopupTemplateLoader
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

        /// <summary>
        /// SubEventTemplateLoader calls this once per sub-event item and immediately creates the
        /// content. Each call therefore returns a fresh template, and the tile's binding context
        /// becomes that item through BindableLayout.
        /// </summary>
        private DataTemplate CreateSubEventTemplate()
        {
            // Each tile is a 100x100 grid holding the gradient frame with the icon label drawn on
            // top of it.
            return new DataTemplate(() =>
            {
                // Clipping keeps the frame and its shadow inside the fixed 100x100 tile.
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
                    new Binding("BindingContext.CreateSubEventCommand", BindingMode.OneTime, source: RootView));
                // The item's Value is passed to the command and also drives the gradient and icon
                // converters.
                tappedBehavior.SetBinding(TappedBehavior.CommandParameterProperty, new Binding("Value"));
                grid.Behaviors.Add(tappedBehavior);

                // The style is applied in the initializer, before the platform checks below, so
                // the elevation set there overrides the one the style provides.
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

                // The whole style of the gradient, not just its colours, comes from the converter.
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
                // No row is set, so the frame and the label share the single cell. The frame is
                // added first so the label draws above it.
                grid.Children.Add(materialFrame);

                // The text is a glyph from the icon font, picked by the converter from the item's
                // Value.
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

                // The grid is the root element of each tile.
                return grid;
            });
        }

        /// <summary>
        /// The page dictionary holds BottomTabStyle and LightBottomShadow, which
        /// InitializeComponent adds, so those keys resolve here. The tile resources are looked up
        /// in the application dictionary.
        /// </summary>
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

        private sealed partial class AddActivityPopupTemplateLoader
        {
            /// <summary>
            /// For the popup loader this holds five values: the popup template, popup view, popup
            /// layout, MainGrid and the page. The item loader's array is therefore 8 long, with
            /// these five at indexes 3 to 7.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The item loader receives this page so it can call CreateSubEventTemplate on it.
            /// </summary>
            internal HomeView root;

            public AddActivityPopupTemplateLoader()
            {
            }

            /// <summary>
            /// Builds the add-activity panel, with a bold title above a wrapping, centred row of
            /// choices.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Two rows: an auto-height row for the title and a star row for the choices.
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };

                // No row is set on the title, so it stays in row 0.
                var titleLabel = new Label
                {
                    Margin = new Thickness(10),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    Text = MobileResources.AddAnActivity
                };
                grid.Children.Add(titleLabel);

                // Wrapping rows with centred justification let the fixed-size tiles flow onto as
                // many lines as the popup width requires.
                var subEventsLayout = new FlexLayout
                {
                    Margin = new Thickness(10),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    AlignContent = FlexAlignContent.Start,
                    AlignItems = FlexAlignItems.Start,
                    Direction = FlexDirection.Row,
                    JustifyContent = FlexJustify.Center,
                    Wrap = FlexWrap.Wrap
                };
                // The title is left in row 0, which sizes to its text, and the choices take the
                // remaining star row.
                Grid.SetRow(subEventsLayout, 1);
                // Resolved against the inherited binding context, so the panel's items follow the
                // SubEvents list of the current view model.
                subEventsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(HomeViewModel.SubEvents));

                // The item loader's array holds three slots for this level's objects followed by
                // every value from the enclosing levels, so an array of length 2 becomes length 5
                // with the inherited values at indexes 3 and 4.
                var itemParentValues = new object[parentValues.Length + 3];
                Array.Copy(parentValues, 0, itemParentValues, 3, parentValues.Length);
                // The item loader shares the array filled below and the same page reference.
                var itemLoader = new SubEventTemplateLoader
                {
                    parentValues = itemParentValues,
                    root = root
                };
                // The factory delegate runs once for each item in SubEvents, so each item gets its
                // own tile.
                var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
                // Slots are filled after the loader is created, and that works because the loader
                // holds the same array, not a copy, so it sees these writes once items are built.
                itemParentValues[0] = itemTemplate;
                itemParentValues[1] = subEventsLayout;
                itemParentValues[2] = grid;
                // The item template is attached after the slots are filled, so items built from it
                // see a complete array.
                BindableLayout.SetItemTemplate(subEventsLayout, itemTemplate);

                grid.Children.Add(subEventsLayout);
                // This grid becomes the popup's content each time the popup template is loaded.
                return grid;
            }

            internal sealed partial class SubEventTemplateLoader
            {
                internal object[] parentValues;
                /// <summary>
                /// This must be set before any item is built, because LoadDataTemplate dereferences
                /// it.
                /// </summary>
                internal HomeView root;

                public SubEventTemplateLoader()
                {
                }

                /// <summary>
                /// Builds a new template from the page and returns its created content, the tile
                /// grid, for one item.
                /// </summary>
                internal object LoadDataTemplate() => root.CreateSubEventTemplate().CreateContent();
            }
        }
    }
}
