/*
 * Lets the user choose an app language from the values of the SupportedLanguages enum, listed by
 * their description text in alphabetical order. Picking a language other than the stored
 * preference sets the UI culture, saves the preference, sets the resource culture and replaces the
 * main page with home. Picking the current language only navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using System.Globalization;
using System.Threading;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using ProjectHermes.Services.Platform;
using ProjectHermes.Features.Common;
using VelriVik.Common.ExtensionMethods;
using ProjectHermes.Features.Home;

namespace ProjectHermes.Features.Settings.Language
{
	public class LanguagesViewModel : BasePageViewModel
	{
		private readonly IPreferencesService _preferencesService;
		[DoNotNotify]
		public ICommand ChangeLanguageCommand => AwaitCommand.Create<BindingObject>(async bindingObject => await ChangeLanguage(bindingObject.Value.ToString()));

		[DoNotNotify]
		public ICommand CloseCommand => AwaitCommand.Create(async () => await NavigationService.NavigateBack(true));

		/// <summary>
		/// The getter builds a new collection on every read.
		/// </summary>
		public ObservableCollection<BindingObject> SupportedLanguages => new ObservableCollection<BindingObject>(((SupportedLanguages[])Enum.GetValues(typeof(SupportedLanguages))).Select(x => new BindingObject(x.GetDescription())).OrderBy(x => x.Value.ToString()));

		public LanguagesViewModel(INavigationService navigationService, IPreferencesService preferencesService) : base(navigationService)
		{
			_preferencesService = preferencesService;
		}

		private async Task ChangeLanguage(string selectedLanguage)
		{
			// If no description matches, FirstOrDefault yields the enum's default value.
			var language = ((SupportedLanguages[])Enum.GetValues(typeof(SupportedLanguages))).FirstOrDefault(x => x.GetDescription() == selectedLanguage);

			if (language != _preferencesService.Language)
			{
				// This takes the first culture whose two-letter ISO name matches the language
				// code, or null if none matches.
				var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(cu => cu.TwoLetterISOLanguageName == language.GetLanguageCode());

				Thread.CurrentThread.CurrentUICulture = culture;

				_preferencesService.Language = language;

				MobileResources.Culture = culture;

				// The culture is set before this call, so the home page is built under it.
				await NavigationService.ReplaceMainPage<HomeViewModel>();
			}
			else
			{
				await NavigationService.NavigateBack(true);
			}
		}
	}
}
