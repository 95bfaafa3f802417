/*
 * Builds the child-management page entirely in code. Page-level gender styles go into Resources
 * first; then controls are created and bound by property path to the view model for the name, date
 * of birth, premature flag, photo, save, delete and busy state. A three-row grid holds the photo
 * frame in row 0, the form in row 1 and the save and skip buttons in row 2, with the busy
 * indicator spanning all three. Two static helpers build a tappable gender image and its caption
 * for a given column of the gender grid.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Infrastructure;
using ProjectHermes.Infrastructure.Controls;
using ProjectHermes.Resources;
using Sharpnado.Shades;
using VelriVik.Mobile.Common.Shared.Controls;
using VelriVik.Mobile.Common.Shared.Converters;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace ProjectHermes.Features.Children
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageChildView : BasePageView
    {
        /// <summary>
        /// Page for managing a child's details; its layout is built in code by InitializeComponent.
        /// </summary>
        public ManageChildView()
        {
            // Builds the page's controls; nothing is on the page before this runs.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code: the page-level styles are placed in Resources before any child
        /// runs SetDynamicResource on them. Bindings resolve against the view model, so names like
        /// IsEditing and SaveChildCommand must match its properties.
        /// </summary>
        private void InitializeComponent()
        {
            StyleId = "Page";

            var genderLabelStyle = new Style(typeof(Label));
            genderLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            genderLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -15, 0, 0) });
            genderLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });

            var genderImageStyle = new Style(typeof(SvgCachedImage))
            {
                BasedOn = (Style)Application.Current.Resources["CachedImageStyle"]
            };
            genderImageStyle.Setters.Add(new Setter { Property = CachedImage.FadeAnimationForCachedImagesProperty, Value = (bool?)true });
            genderImageStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            genderImageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 180d });

            var resources = new ResourceDictionary();
            resources.Add("GenderLabelStyle", genderLabelStyle);
            resources.Add("GenderImageStyle", genderImageStyle);
            Resources = resources;

            SetBinding(TitleProperty, new Binding("PageTitle"));
            ControlTemplate = (ControlTemplate)Application.Current.Resources["FullGradientPage"];

            var deleteIcon = new FontImageSource
            {
                FontFamily = "IconFont",
                Glyph = "\uE901",
                Size = 25
            };
            deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, "TextColor");

            var deleteItem = new BindableToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                IconImageSource = deleteIcon
            };
            deleteItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("IsEditing"));
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteChildCommand", BindingMode.OneTime));
            ToolbarItems.Add(deleteItem);

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Gender selection
            var genderGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(8, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };
            genderGrid.Children.Add(CreateGenderImage("BoyImageSource", Gender.Male, 0));
            genderGrid.Children.Add(CreateGenderLabel(MobileResources.Boy, 0));
            genderGrid.Children.Add(CreateGenderImage("GirlImageSource", Gender.Female, 1));
            genderGrid.Children.Add(CreateGenderLabel(MobileResources.Girl, 1));

            var genderLayout = new StackLayout
            {
                HeightRequest = 90,
                Margin = new Thickness(10, 70, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            genderLayout.Children.Add(genderGrid);

            // Name
            var nameEntry = new Entry
            {
                WidthRequest = 50,
                MaxLength = 35
            };
            nameEntry.SetBinding(Entry.TextProperty, new Binding("Name.Value"));

            var nameLayout = new SfTextInputLayout
            {
                CharMaxLength = 35,
                Hint = MobileResources.BabyName,
                InputView = nameEntry
            };
            nameLayout.SetDynamicResource(VisualElement.StyleProperty, "InputStyle");
            nameLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("Name.FormattedErrors"));
            nameLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("Name.IsValid", converter: (IValueConverter)Application.Current.Resources["InvertedBoolConverter"]));

            // Date of birth
            var dateOfBirthPicker = new DatePicker
            {
                MaximumDate = DateTime.Today,
                MinimumDate = new DateTime(2016, 1, 1)
            };
            dateOfBirthPicker.SetBinding(DatePicker.DateProperty, new Binding("DateOfBirth.Value"));
            dateOfBirthPicker.Effects.Add(new ForceWheelsPickerEffect());

            var dateOfBirthLayout = new SfTextInputLayout
            {
                HelperText = MobileResources.DateOfBirth,
                InputView = dateOfBirthPicker
            };
            dateOfBirthLayout.SetDynamicResource(VisualElement.StyleProperty, "InputStyle");
            dateOfBirthLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("DateOfBirth.FormattedErrors"));
            dateOfBirthLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("DateOfBirth.IsValid", converter: (IValueConverter)Application.Current.Resources["InvertedBoolConverter"]));

            // Premature
            var prematureCheckBox = new SfCheckBox
            {
                Margin = new Thickness(25, 35, 25, 0),
                CornerRadius = 3,
                Text = MobileResources.PrematureBaby
            };
            prematureCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, new Binding("IsPremature"));

            var formLayout = new StackLayout { Margin = new Thickness(0) };
            formLayout.Children.Add(genderLayout);
            formLayout.Children.Add(nameLayout);
            formLayout.Children.Add(dateOfBirthLayout);
            formLayout.Children.Add(prematureCheckBox);

            var formFrame = new Sharpnado.MaterialFrame.MaterialFrame
            {
                Style = (Style)Application.Current.Resources["AcrylicMaterialFrame"],
                Margin = new Thickness(25, -80, 25, 20),
                Content = formLayout
            };
            Grid.SetRow(formFrame, 1);
            mainGrid.Children.Add(formFrame);

            // Photo
            var sasTokenConverter = new SASTokenConverter();
            sasTokenConverter.SetBinding(SASTokenConverter.SASTokenProperty, new Binding("BindingContext.SASToken", source: this));

            var imagePicker = new ProfileImagePicker();
            imagePicker.SetBinding(ProfileImagePicker.IsUploadingProperty, new Binding("IsUploading"));
            imagePicker.SetBinding(ProfileImagePicker.SelectPhotoCommandProperty, new Binding("SelectPhotoCommand", BindingMode.OneTime));
            imagePicker.SetBinding(ProfileImagePicker.ImageSourceProperty, new Binding("ImageUrl", converter: sasTokenConverter));

            float photoCornerRadius = 0f;
            if (Device.RuntimePlatform == Device.Android)
            {
                photoCornerRadius = 90f;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                photoCornerRadius = 75f;
            }

            var photoFrame = new Sharpnado.MaterialFrame.MaterialFrame
            {
                Style = (Style)Application.Current.Resources["AcrylicMaterialFrame"],
                WidthRequest = 130,
                HeightRequest = 130,
                Margin = new Thickness(20, 45, 20, 0),
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = photoCornerRadius,
                HasShadow = false,
                Content = imagePicker
            };
            Grid.SetRow(photoFrame, 0);
            mainGrid.Children.Add(photoFrame);

            // Save
            var saveButton = new Button();
            saveButton.SetDynamicResource(VisualElement.StyleProperty, "PrimaryActionButton");
            saveButton.SetBinding(Button.CommandProperty, new Binding("SaveChildCommand", BindingMode.OneTime));
            saveButton.SetBinding(Button.TextProperty, new Binding("SaveButtonText"));

            var saveShadows = new Shadows
            {
                Margin = new Thickness(0, 0, 0, 30),
                CornerRadius = 25,
                Content = saveButton
            };
            Grid.SetRow(saveShadows, 2);
            mainGrid.Children.Add(saveShadows);

            // Busy indicator
            var busyIndicator = new BusyIndicator();
            Grid.SetRow(busyIndicator, 0);
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(BusyIndicator.IsPlayingProperty, new Binding("IsBusy"));
            busyIndicator.SetDynamicResource(BusyIndicator.LoadingBackgroundColorProperty, "BusyIndicatorBackgroundColor");
            busyIndicator.SetValue(BusyIndicator.LottieAnimationFileProperty, "Loading_1.json");
            mainGrid.Children.Add(busyIndicator);

            // Skip
            var skipButton = new SkipButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(skipButton, 2);
            skipButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOnboarding"));
            mainGrid.Children.Add(skipButton);

            Content = mainGrid;
        }

        /// <summary>
        /// Places the image in row 0, the 8-star row of the two-column gender grid. sourcePath is a
        /// binding path on the view model, not a file path.
        /// </summary>
        private static SvgCachedImage CreateGenderImage(string sourcePath, Gender gender, int column)
        {
            var image = new SvgCachedImage();
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, column);
            // Resolved dynamically from the page Resources, which the static helper cannot reach
            // directly.
            image.SetDynamicResource(VisualElement.StyleProperty, "GenderImageStyle");
            image.SetBinding(CachedImage.SourceProperty, new Binding(sourcePath));

            // The gender travels as the command parameter, so both images share one
            // SelectGenderCommand.
            var tapGesture = new TapGestureRecognizer { CommandParameter = gender };
            // A OneTime binding reads the command once from the binding context, so a
            // SelectGenderCommand replaced later is not picked up.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectGenderCommand", BindingMode.OneTime));
            image.GestureRecognizers.Add(tapGesture);

            return image;
        }

        /// <summary>
        /// Places the caption in row 1, the 1-star row, so it must be given the same column as its
        /// image to sit beneath it.
        /// </summary>
        private static Label CreateGenderLabel(string text, int column)
        {
            var label = new Label { Text = text };
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            label.SetDynamicResource(VisualElement.StyleProperty, "GenderLabelStyle");
            return label;
        }
    }
}
