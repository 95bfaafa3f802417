/*
 * Backs the onboarding settings page: it offers unit-of-measure, language and theme choices, and
 * then moves on to login. Initialize fills each unit list with the enum descriptions and then sets
 * the matching index from the preferences service. Later index changes from the pickers are mapped
 * back to enum values by description and written to that service. The language text is read from
 * the service on start and again when navigation returns here. The theme is read from platform
 * preferences under the theme helper's key and written through the helper, chosen from an action
 * sheet.
 */
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings.Language;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Onboarding
{
    public class OnboardingSettingsViewModel : BasePageViewModel
    {
        /// <summary>
        /// Used only by ChangeTheme to show the theme action sheet.
        /// </summary>
        private readonly IUserDialogs _userDialogs;
        private readonly IPreferencesService _preferencesService;
        private readonly IThemeHelper _themeHelper;

        // Units
        public ObservableCollection<string> UnitOfMeasureWeights { get; set; } = new ObservableCollection<string>();

        private int _selectedUnitOfMeasureWeightIndex;
        public int SelectedUnitOfMeasureWeightIndex
        {
            get => _selectedUnitOfMeasureWeightIndex;
            set
            {
                // Returning on an unchanged index skips both the change notice and the save. In
                // Initialize, a computed index of 0 matches the field's starting value, so nothing
                // is saved then either.
                if (_selectedUnitOfMeasureWeightIndex == value)
                {
                    return;
                }

                _selectedUnitOfMeasureWeightIndex = value;
                RaisePropertyChanged();

                // The picker holds display descriptions, so the saved enum is found by matching
                // the description at this index; if none matches, FirstOrDefault saves the enum's
                // default value. An index of -1 or one past the list end saves nothing.
                if (value < 0 || value >= UnitOfMeasureWeights.Count) return;
                _preferencesService.UnitOfMeasureWeight = EnumExtensions.GetValues<UnitOfMeasureWeight>()
                    .FirstOrDefault(x => EnumExtensions.GetDescription(x) == UnitOfMeasureWeights[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureVolumes { get; set; } = new ObservableCollection<string>();

        private int _selectedUnitOfMeasureVolumeIndex;
        public int SelectedUnitOfMeasureVolumeIndex
        {
            get => _selectedUnitOfMeasureVolumeIndex;
            set
            {
                if (_selectedUnitOfMeasureVolumeIndex == value)
                {
                    return;
                }

                _selectedUnitOfMeasureVolumeIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureVolumes.Count) return;
                // Example: with three descriptions in the list, index 2 saves the enum value whose
                // description equals the third entry, while 3 or -1 leaves the stored unit
                // unchanged.
                _preferencesService.UnitOfMeasureVolume = EnumExtensions.GetValues<UnitOfMeasureVolume>()
                    .FirstOrDefault(x => EnumExtensions.GetDescription(x) == UnitOfMeasureVolumes[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureLengths { get; set; } = new ObservableCollection<string>();

        private int _selectedUnitOfMeasureLengthIndex;
        public int SelectedUnitOfMeasureLengthIndex
        {
            get => _selectedUnitOfMeasureLengthIndex;
            set
            {
                if (_selectedUnitOfMeasureLengthIndex == value)
                {
                    return;
                }

                _selectedUnitOfMeasureLengthIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureLengths.Count) return;
                _preferencesService.UnitOfMeasureLength = EnumExtensions.GetValues<UnitOfMeasureLength>()
                    .FirstOrDefault(x => EnumExtensions.GetDescription(x) == UnitOfMeasureLengths[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureTemperatures { get; set; } = new ObservableCollection<string>();

        private int _selectedUnitOfMeasureTemperatureIndex;
        public int SelectedUnitOfMeasureTemperatureIndex
        {
            get => _selectedUnitOfMeasureTemperatureIndex;
            set
            {
                if (_selectedUnitOfMeasureTemperatureIndex == value)
                {
                    return;
                }

                _selectedUnitOfMeasureTemperatureIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureTemperatures.Count) return;
                _preferencesService.UnitOfMeasureTemperature = EnumExtensions.GetValues<UnitOfMeasureTemperature>()
                    .FirstOrDefault(x => EnumExtensions.GetDescription(x) == UnitOfMeasureTemperatures[value]);
            }
        }

        // Languae
        private string _selectedLanguage = "";
        /// <summary>
        /// Holds display text only: it is refreshed from the preferences service, and setting it
        /// does not write the language back.
        /// </summary>
        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                // Ordinal comparison means a change of letter case alone counts as a new value and
                // raises a notice.
                if (string.Equals(_selectedLanguage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        /// <summary>
        /// Each read of this property builds a new command that opens the language page modally.
        /// The return from that page is picked up by OnNavigatedBackTo.
        /// </summary>
        [DoNotNotify]
        public ICommand ChangeLanguageCommand => AwaitCommand.Create(() => NavigationService.NavigateToModal<LanguagesViewModel>());

        // Theme
        public OSAppTheme SelectedTheme
        {
            // Nothing is cached: each read fetches the stored theme from Preferences under the
            // helper's key. When none is stored, it falls back to the theme the OS currently
            // requests.
            get => (OSAppTheme)Preferences.Get(_themeHelper.PreferredThemePreferencesKey, (int)AppInfo.RequestedTheme);
            set
            {
                // Comparing with the stored theme first means that picking the current theme again
                // does not call the helper or raise a notice.
                if (SelectedTheme == value) return;

                _themeHelper.SetPreferredTheme(value);

                RaisePropertyChanged();
            }
        }

        [DoNotNotify]
        public ICommand ChangeThemeCommand => AwaitCommand.Create(ChangeTheme);

        /// <summary>
        /// Each read builds a new command that navigates to the login view model.
        /// </summary>
        [DoNotNotify]
        public ICommand NextCommand => AwaitCommand.Create(() => NavigationService.NavigateTo<LoginViewModel>(true));

        public OnboardingSettingsViewModel(INavigationService navigationService,
                                           IUserDialogs userDialogs,
                                           IPreferencesService preferencesService,
                                           IThemeHelper themeHelper) : base(navigationService)
        {
            _userDialogs = userDialogs;
            _preferencesService = preferencesService;
            _themeHelper = themeHelper;
        }

        public override void Initialize(object data)
        {
            // The list must be filled before its index is set, because the setter range-checks
            // against Count and looks up the description at that index.
            UnitOfMeasureWeights = new ObservableCollection<string>(EnumExtensions.GetDescriptions<UnitOfMeasureWeight>());
            // IndexOf gives -1 when the saved unit's description is missing from the list; the
            // setter then keeps the index but saves nothing.
            SelectedUnitOfMeasureWeightIndex = UnitOfMeasureWeights.IndexOf(_preferencesService.UnitOfMeasureWeight.GetDescription());

            UnitOfMeasureLengths = new ObservableCollection<string>(EnumExtensions.GetDescriptions<UnitOfMeasureLength>());
            SelectedUnitOfMeasureLengthIndex = UnitOfMeasureLengths.IndexOf(_preferencesService.UnitOfMeasureLength.GetDescription());

            UnitOfMeasureVolumes = new ObservableCollection<string>(EnumExtensions.GetDescriptions<UnitOfMeasureVolume>());
            SelectedUnitOfMeasureVolumeIndex = UnitOfMeasureVolumes.IndexOf(_preferencesService.UnitOfMeasureVolume.GetDescription());

            UnitOfMeasureTemperatures = new ObservableCollection<string>(EnumExtensions.GetDescriptions<UnitOfMeasureTemperature>());
            SelectedUnitOfMeasureTemperatureIndex = UnitOfMeasureTemperatures.IndexOf(_preferencesService.UnitOfMeasureTemperature.GetDescription());

            // The language is shown through ToString of the stored value, not through a
            // description.
            SelectedLanguage = _preferencesService.Language.ToString();
        }

        public override Task OnNavigatedBackTo(object result)
        {
            // Runs when a page pushed from here returns, such as the language modal, so the label
            // picks up a newly chosen language.
            SelectedLanguage = _preferencesService.Language.ToString();

            return Task.CompletedTask;
        }

        private async Task ChangeTheme()
        {
            // Offers dark, light and auto with a cancel entry and no destructive entry. The result
            // is the text of the chosen button.
            var themeResult = await _userDialogs.ActionSheetAsync(MobileResources.SelectTheme, MobileResources.Cancel, null, null,
                MobileResources.ThemeDark,
                MobileResources.ThemeLight,
                MobileResources.ThemeAuto);

            // The text is matched back against the same resources, with auto mapping to
            // Unspecified. Cancel or any other text falls to the last arm, which assigns the
            // current theme, so the setter returns without a change.
            SelectedTheme = themeResult switch
            {
                _ when themeResult != null && themeResult == MobileResources.ThemeDark => OSAppTheme.Dark,
                _ when themeResult != null && themeResult == MobileResources.ThemeLight => OSAppTheme.Light,
                _ when themeResult != null && themeResult == MobileResources.ThemeAuto => OSAppTheme.Unspecified,
                _ => SelectedTheme
            };
        }
    }
}
