/*
 * Switches the app between light and dark styling by swapping two sets of resource dictionaries in
 * the application's merged dictionaries. It also updates the status bar through a dependency
 * service and stores the user's choice in Preferences. SetPreferredTheme records a new choice and
 * swaps dictionaries only when the resolved theme changes, while ApplyTheme reapplies whatever is
 * stored. Both resolve Unspecified to the system theme, and an unspecified system theme counts as
 * light.
 */
using System;
using System.Collections.Generic;
using VelriVik.Mobile.Common.Shared.Services.UI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Helpers
{
    public class ThemeHelper : IThemeHelper
    {
        private readonly IList<ResourceDictionary> _lightModeDictionaries;
        private readonly IList<ResourceDictionary> _darkModeDictionaries;

        public ThemeHelper(IList<ResourceDictionary> lightModeDictionaries, IList<ResourceDictionary> darkModeDictionaries)
        {
            _lightModeDictionaries = lightModeDictionaries;
            _darkModeDictionaries = darkModeDictionaries;
        }

        public void SetPreferredTheme(OSAppTheme userSelectedTheme)
        {
            // Unspecified means follow the system, so it is resolved to Light or Dark to choose
            // dictionaries, while the raw choice is what gets stored below.
            var preferredTheme = userSelectedTheme == OSAppTheme.Unspecified ? DetermineUnspecifiedThemeMode() : userSelectedTheme;

            // PreferredTheme still returns the old stored value here, because Preferences is
            // written only after this block; if the write came first, this comparison would always
            // find the themes equal.
            if (preferredTheme != PreferredTheme)
            {
                // Anything other than Dark is treated as light.
                IList<ResourceDictionary> previousTheme = PreferredTheme == OSAppTheme.Dark ? _darkModeDictionaries : _lightModeDictionaries;

                IList<ResourceDictionary> newPreferredTheme = preferredTheme == OSAppTheme.Dark ? _darkModeDictionaries : _lightModeDictionaries;

                foreach (var resourceDictionary in previousTheme)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                }

                foreach (var resourceDictionary in newPreferredTheme)
                {
                    Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                }

                // An IStatusBarThemeService must be registered with DependencyService.
                DependencyService.Get<IStatusBarThemeService>().SetStatusBarColor(preferredTheme);
            }

            // Storing the unresolved choice keeps "follow system" apart from an explicit Light, so
            // PreferredTheme picks up later system theme changes.
            Preferences.Set(PreferredThemePreferencesKey, (int)userSelectedTheme);
            Application.Current.UserAppTheme = userSelectedTheme;
        }

        public void ApplyTheme()
        {
            // A stored value other than Light or Dark selects empty lists, which leaves the merged
            // dictionaries untouched.
            IList<ResourceDictionary> themeDictionaries = PreferredTheme == OSAppTheme.Light ? _lightModeDictionaries : PreferredTheme == OSAppTheme.Dark ? _darkModeDictionaries : new List<ResourceDictionary>();
            IList<ResourceDictionary> otherTheme = PreferredTheme == OSAppTheme.Light ? _darkModeDictionaries : PreferredTheme == OSAppTheme.Dark ? _lightModeDictionaries : new List<ResourceDictionary>();

            foreach (var resourceDictionary in otherTheme)
            {
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
            }

            foreach (var resourceDictionary in themeDictionaries)
            {
                // The Contains check stops repeated calls from adding the same dictionary twice.
                if (!Application.Current.Resources.MergedDictionaries.Contains(resourceDictionary))
                {
                    Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                }
            }

            DependencyService.Get<IStatusBarThemeService>().SetStatusBarColor(PreferredTheme);
            Application.Current.UserAppTheme = PreferredTheme;
        }

        public string PreferredThemePreferencesKey => "PreferredTheme";

        public OSAppTheme PreferredTheme
        {
            get
            {
                // With no stored choice, the system's AppInfo.RequestedTheme is the default, cast
                // to OSAppTheme by numeric value.
                var preferredTheme = (OSAppTheme)Preferences.Get(PreferredThemePreferencesKey, (int)AppInfo.RequestedTheme);
                if (preferredTheme == OSAppTheme.Unspecified)
                {
                    preferredTheme = DetermineUnspecifiedThemeMode();
                }

                return preferredTheme;
            }
        }

        private static OSAppTheme DetermineUnspecifiedThemeMode()
        {
            OSAppTheme preferredTheme;
            switch (AppInfo.RequestedTheme)
            {
                case AppTheme.Unspecified:
                case AppTheme.Light:
                    preferredTheme = OSAppTheme.Light;
                    break;
                case AppTheme.Dark:
                    preferredTheme = OSAppTheme.Dark;
                    break;
                default:
                    // This throws only if RequestedTheme holds a value outside the three listed
                    // above.
                    throw new ArgumentOutOfRangeException(
                        $"Unknown Application Requested Theme - {AppInfo.RequestedTheme}");
            }

            return preferredTheme;
        }
    }
}
