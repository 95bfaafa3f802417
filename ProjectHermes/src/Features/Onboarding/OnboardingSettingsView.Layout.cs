/*
 * Builds the onboarding settings grid in code and binds each control by property path to the
 * matching OnboardingSettingsViewModel member. Taps, button presses and picker choices reach that
 * view model's commands and selected-index setters this way. BuildSettingsLayout places the
 * controls and wires the next button, while CreateUnitPicker makes the four unit pickers alike.
 */
#nullable disable
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingSettingsView : BasePageView
    {
        /// <summary>
        /// Grid.Children.Add takes column then row. Language sits at row 0, the theme label and
        /// button share row 1 in columns 0 and 1, and the pickers fill rows 2 to 5 in length,
        /// weight, volume, temperature order.
        /// </summary>
        private void BuildSettingsLayout()
        {
            var languageLabel = new Label();
            languageLabel.SetBinding(Label.TextProperty, nameof(OnboardingSettingsViewModel.SelectedLanguage), BindingMode.TwoWay);
            // Tapping the language label runs ChangeLanguageCommand, which opens the language list
            // modally.
            var languageTap = new TapGestureRecognizer();
            languageTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(OnboardingSettingsViewModel.ChangeLanguageCommand));
            languageLabel.GestureRecognizers.Add(languageTap);
            SettingsGrid.Children.Add(languageLabel, 0, 0);

            var themeLabel = new Label();
            themeLabel.SetBinding(Label.TextProperty, nameof(OnboardingSettingsViewModel.SelectedTheme));
            var themeTap = new TapGestureRecognizer();
            themeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(OnboardingSettingsViewModel.ChangeThemeCommand));
            themeLabel.GestureRecognizers.Add(themeTap);
            SettingsGrid.Children.Add(themeLabel, 0, 1);

            // The button and the theme label both run ChangeThemeCommand, so either one opens the
            // theme action sheet.
            var themeButton = new Button();
            themeButton.SetBinding(Button.CommandProperty, nameof(OnboardingSettingsViewModel.ChangeThemeCommand));
            SettingsGrid.Children.Add(themeButton, 1, 1);

            SettingsGrid.Children.Add(CreateUnitPicker(nameof(OnboardingSettingsViewModel.UnitOfMeasureLengths),
                                                       nameof(OnboardingSettingsViewModel.SelectedUnitOfMeasureLengthIndex)), 0, 2);
            SettingsGrid.Children.Add(CreateUnitPicker(nameof(OnboardingSettingsViewModel.UnitOfMeasureWeights),
                                                       nameof(OnboardingSettingsViewModel.SelectedUnitOfMeasureWeightIndex)), 0, 3);
            SettingsGrid.Children.Add(CreateUnitPicker(nameof(OnboardingSettingsViewModel.UnitOfMeasureVolumes),
                                                       nameof(OnboardingSettingsViewModel.SelectedUnitOfMeasureVolumeIndex)), 0, 4);
            SettingsGrid.Children.Add(CreateUnitPicker(nameof(OnboardingSettingsViewModel.UnitOfMeasureTemperatures),
                                                       nameof(OnboardingSettingsViewModel.SelectedUnitOfMeasureTemperatureIndex)), 0, 5);

            NextButton.SetBinding(Button.CommandProperty, nameof(OnboardingSettingsViewModel.NextCommand));
        }

        /// <summary>
        /// Each picker shows the string list at itemsPath and binds its selected index to
        /// selectedIndexPath. The view model's index setter then turns that index back into an enum
        /// value and saves it.
        /// </summary>
        private static Picker CreateUnitPicker(string itemsPath, string selectedIndexPath)
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath, BindingMode.TwoWay);
            picker.SetBinding(Picker.SelectedIndexProperty, selectedIndexPath, BindingMode.TwoWay);
            return picker;
        }
    }
}
