/*
 * Builds the onboarding settings page in code: a scrolling grid with two acrylic frames, one for
 * language and theme and one for units of measure, plus a next button and a skip button. Labels,
 * segmented controls and tap gestures bind to view-model properties and commands by path name.
 * Style lookups go through FindStaticResource, which checks the page's own resources before the
 * application's. InitializeComponent must run before OnAppearing, because it assigns the grid and
 * button fields that the appearing animation uses.
 */
using VelriVik.Mobile.Common.Shared.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using ProjectHermes.Features.Common;
using ProjectHermes.Resources;
using Sharpnado.Shades;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace ProjectHermes.Features.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingSettingsView : BasePageView
    {
        /// <summary>
        /// Set to false after the first animated appearance, so later appearances of the same page
        /// instance skip the animation.
        /// </summary>
        private bool _needsToPlayAnimation = true;

        /// <summary>
        /// Assigned only in InitializeComponent; stays null if that method has not run.
        /// </summary>
        private Grid SettingsGrid;
        private Button NextButton;

        public OnboardingSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On Android, the first appearance calls the extension helpers on the grid's children and
        /// on the next button. Other platforms get no animation and never clear the flag.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_needsToPlayAnimation && DeviceInfo.Platform == DevicePlatform.Android)
            {
                SettingsGrid.FadeInAndSlideUpChildren(400, 200);
                NextButton.ScaleOut(200);

                _needsToPlayAnimation = false;
            }
        }

        /// <summary>
        /// The order of steps matters. The page-level "FrameGrid" style must be in Resources before
        /// CreateFrameGrid looks it up. The two named elements are registered in the page's name
        /// scope, which is reused if present, and are also kept in fields. In the outer grid, rows
        /// 0 and 1 hold the two frames at auto height, and row 2 takes the remaining space. Both
        /// the shadowed next button and the skip button sit in row 2 and align to its bottom, so
        /// they overlap in that cell.
        /// </summary>
        private void InitializeComponent()
        {
            var frameGridStyle = new Style(typeof(Grid));
            frameGridStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 0) });
            Resources = new ResourceDictionary();
            Resources.Add("FrameGrid", frameGridStyle);

            Title = MobileResources.Settings;
            ControlTemplate = (ControlTemplate)FindStaticResource("FullGradientPage");

            var scrollView = new ScrollView { Margin = new Thickness(0, 60, 0, 0) };

            var settingsGrid = new Grid { StyleId = "SettingsGrid" };
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var nextButton = new Button { StyleId = "NextButton" };

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("SettingsGrid", settingsGrid);
            nameScope.RegisterName("NextButton", nextButton);

            SettingsGrid = settingsGrid;
            NextButton = nextButton;

            settingsGrid.Children.Add(CreateMaterialFrame(0, CreateGeneralGrid()));
            settingsGrid.Children.Add(CreateMaterialFrame(1, CreateUnitsOfMeasureGrid()));

            nextButton.SetDynamicResource(VisualElement.StyleProperty, "PrimaryActionButton");
            nextButton.SetBinding(Button.CommandProperty, new Binding("NextCommand", BindingMode.OneTime));
            nextButton.Text = MobileResources.Next;

            var nextButtonShadows = new Shadows
            {
                Margin = new Thickness(5, 5, 5, 40),
                VerticalOptions = LayoutOptions.End,
            };
            Grid.SetRow(nextButtonShadows, 2);
            nextButtonShadows.SetValue(Shadows.CornerRadiusProperty, 25);
            nextButtonShadows.Content = nextButton;
            settingsGrid.Children.Add(nextButtonShadows);

            var skipButton = new SkipButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
            };
            Grid.SetRow(skipButton, 2);
            settingsGrid.Children.Add(skipButton);

            scrollView.Content = settingsGrid;
            Content = scrollView;
        }

        private Grid CreateGeneralGrid()
        {
            // Three rows: the header in row 0, language in row 1 and theme in row 2.
            var grid = CreateFrameGrid(3);

            grid.Children.Add(CreateHeaderLabel(MobileResources.SettingsGeneral));
            grid.Children.Add(CreateSettingLabel(1, MobileResources.SettingsLanguage));

            // Shows the bound SelectedLanguage text in the right-hand column; a tap runs
            // ChangeLanguageCommand.
            var languageLabel = new Label { Style = (Style)FindStaticResource("TappableLabel") };
            Grid.SetRow(languageLabel, 1);
            Grid.SetColumn(languageLabel, 1);
            languageLabel.SetBinding(Label.TextProperty, new Binding("SelectedLanguage"));
            languageLabel.GestureRecognizers.Add(CreateTapRecognizer("ChangeLanguageCommand"));
            grid.Children.Add(languageLabel);

            grid.Children.Add(CreateSettingLabel(2, MobileResources.SettingsTheme));

            var themeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
            };
            Grid.SetRow(themeLayout, 2);
            Grid.SetColumn(themeLayout, 1);

            var themeIconLabel = new Label
            {
                Style = (Style)FindStaticResource("IconFont"),
                VerticalOptions = LayoutOptions.Center,
            };
            themeIconLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            // Each trigger fires only when SelectedTheme equals its theme, so at most one sets the
            // icon glyph and font size; the dark variant uses 16 instead of 20.
            themeIconLabel.Triggers.Add(CreateThemeIconTrigger(OSAppTheme.Light, "\uE918", 20));
            themeIconLabel.Triggers.Add(CreateThemeIconTrigger(OSAppTheme.Dark, "\uE919", 16));
            themeIconLabel.Triggers.Add(CreateThemeIconTrigger(OSAppTheme.Unspecified, "\uE922", 20));
            themeIconLabel.GestureRecognizers.Add(CreateTapRecognizer("ChangeThemeCommand"));
            themeLayout.Children.Add(themeIconLabel);

            var themeTextLabel = new Label
            {
                Style = (Style)FindStaticResource("TappableLabel"),
                VerticalOptions = LayoutOptions.Center,
            };
            // The same three theme values select the caption text. Both the icon and the caption
            // bind taps to ChangeThemeCommand, so either one can be tapped.
            themeTextLabel.Triggers.Add(CreateThemeTextTrigger(OSAppTheme.Light, MobileResources.ThemeLight));
            themeTextLabel.Triggers.Add(CreateThemeTextTrigger(OSAppTheme.Dark, MobileResources.ThemeDark));
            themeTextLabel.Triggers.Add(CreateThemeTextTrigger(OSAppTheme.Unspecified, MobileResources.ThemeAuto));
            themeTextLabel.GestureRecognizers.Add(CreateTapRecognizer("ChangeThemeCommand"));
            themeLayout.Children.Add(themeTextLabel);

            grid.Children.Add(themeLayout);

            return grid;
        }

        private Grid CreateUnitsOfMeasureGrid()
        {
            // Five rows: the header plus one row each for length, weight, volume and temperature.
            var grid = CreateFrameGrid(5);

            grid.Children.Add(CreateHeaderLabel(MobileResources.SettingsUnitsOfMeasure));

            grid.Children.Add(CreateSettingLabel(1, MobileResources.UnitsOfMeasureLength));
            // Each pairing puts its caption in column 0 and its segmented control in column 1 of
            // the same row.
            grid.Children.Add(CreateSegmentedControl(1, "SelectedUnitOfMeasureLengthIndex", "UnitOfMeasureLengths"));

            grid.Children.Add(CreateSettingLabel(2, MobileResources.UnitsOfMeasureWeight));
            grid.Children.Add(CreateSegmentedControl(2, "SelectedUnitOfMeasureWeightIndex", "UnitOfMeasureWeights"));

            grid.Children.Add(CreateSettingLabel(3, MobileResources.UnitsOfMeasureVolume));
            grid.Children.Add(CreateSegmentedControl(3, "SelectedUnitOfMeasureVolumeIndex", "UnitOfMeasureVolumes"));

            grid.Children.Add(CreateSettingLabel(4, MobileResources.UnitsOfMeasureTemperature));
            grid.Children.Add(CreateSegmentedControl(4, "SelectedUnitOfMeasureTemperatureIndex", "UnitOfMeasureTemperatures"));

            return grid;
        }

        /// <summary>
        /// Wraps a content grid in a styled frame and places it on the given row of the outer
        /// settings grid.
        /// </summary>
        private Sharpnado.MaterialFrame.MaterialFrame CreateMaterialFrame(int row, Grid content)
        {
            var frame = new Sharpnado.MaterialFrame.MaterialFrame
            {
                Style = (Style)FindStaticResource("AcrylicMaterialFrame"),
                Margin = new Thickness(15, 15, 15, 0),
            };
            Grid.SetRow(frame, row);
            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Adds rowCount auto-height rows. Column 0 stretches and column 1 is fixed at 120 units,
        /// which is the width every value control in a frame shares.
        /// </summary>
        private Grid CreateFrameGrid(int rowCount)
        {
            var grid = new Grid { Style = (Style)FindStaticResource("FrameGrid") };
            for (var i = 0; i < rowCount; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            return grid;
        }

        private Label CreateHeaderLabel(string text)
        {
            var label = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            // Spans both columns so the header runs across the full frame width.
            Grid.SetColumnSpan(label, 2);
            label.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            label.Text = text;
            return label;
        }

        private Label CreateSettingLabel(int row, string text)
        {
            var label = new Label { Style = (Style)FindStaticResource("SettingLabel") };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            label.Text = text;
            return label;
        }

        /// <summary>
        /// Binds the selected index two-way, so a user's choice is written back to the view model,
        /// while the items source keeps the default binding mode. Only two segments are visible at
        /// a time.
        /// </summary>
        private SfSegmentedControl CreateSegmentedControl(int row, string selectedIndexPath, string itemsSourcePath)
        {
            var control = new SfSegmentedControl
            {
                Style = (Style)FindStaticResource("SegmentControlStyle"),
                VisibleSegmentsCount = 2,
            };
            Grid.SetRow(control, row);
            Grid.SetColumn(control, 1);
            control.SetBinding(SfSegmentedControl.SelectedIndexProperty, new Binding(selectedIndexPath, BindingMode.TwoWay));
            control.SetBinding(SfSegmentedControl.ItemsSourceProperty, new Binding(itemsSourcePath));

            // The indicator color is set as a dynamic resource through the handler interface, so
            // it follows later changes to "SecondaryColor".
            var indicatorSettings = new SelectionIndicatorSettings();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)indicatorSettings).SetDynamicResource(SelectionIndicatorSettings.ColorProperty, "SecondaryColor");
            control.SelectionIndicatorSettings = indicatorSettings;
            return control;
        }

        /// <summary>
        /// A one-time binding takes the command from the binding context and does not listen for
        /// later changes to that property.
        /// </summary>
        private static TapGestureRecognizer CreateTapRecognizer(string commandPath)
        {
            var recognizer = new TapGestureRecognizer();
            recognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, BindingMode.OneTime));
            return recognizer;
        }

        /// <summary>
        /// Matches a single SelectedTheme value; when it matches, the label's text and font size
        /// are replaced by the given values.
        /// </summary>
        private static DataTrigger CreateThemeIconTrigger(OSAppTheme theme, string icon, double fontSize)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SelectedTheme"),
                Value = theme,
            };
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = icon });
            trigger.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return trigger;
        }

        private static DataTrigger CreateThemeTextTrigger(OSAppTheme theme, string text)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SelectedTheme"),
                Value = theme,
            };
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = text });
            return trigger;
        }

        /// <summary>
        /// Searches the page's resources first, then the application's, so a page-level key
        /// overrides an application key of the same name.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key fails immediately and throws, instead of returning null, which would
            // leave the style or template unset.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
