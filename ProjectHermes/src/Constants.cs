/*
 * Holds shared values in nested static classes. Most are compile-time constants. The static
 * readonly members of Defaults are instead computed once, when Defaults is first used. The
 * Messages strings are keys for the messaging center, and the Url prefixes decide which incoming
 * app links App acts on.
 */
using System;

using VelriVik.Common.Providers;

namespace ProjectHermes
{
	public static class Constants
	{
		#region Sub Classes

		public static class Defaults
		{
			#region Fields

			public static readonly string ProfileId = Guid.Empty.ToString();
			/// <summary>
			/// Computed once per process as the current UTC time, converted to local, cut to
			/// midnight, plus 14 days. A first read at 23:30 gives midnight starting the 14th day
			/// after, and the value then stays fixed while the app runs.
			/// </summary>
			public static readonly DateTime MaxSupportedFutureDate = SystemTime.UtcNow.LocalDateTime.Date.AddDays(14);
			public const int MaxNotesLength = 700;
			public const string DateFormat = "dd MMM yyyy";
			public const string TimeFormat = @"hh\:mm\:ss";
			/// <summary>
			/// HH gives hours from 0 to 23, and the escaped colons print as literal colons instead
			/// of the culture's time separator.
			/// </summary>
			public const string DateTimeFormat = @"dd MMM yyyy HH\:mm\:ss";
			/// <summary>
			/// Has no spaces or colons, so the text suits a file name. MMM follows the current
			/// culture, which App sets from the chosen language.
			/// </summary>
			public const string ExportDateTimeFormat = @"ddMMMyyyy_HHmmss";

			#endregion
		}

		public static class Files
		{
			#region Fields

			public const string DatabaseFileName = "Hermes.db";
			public const string LoadingAnimation = "Loading_1.json";

			#endregion
		}

		public static class General
		{
			#region Fields

			public const double AvgNumberOfDaysInMonth = 30.416666666666;

			#endregion
		}

		public static class Url
		{
			#region Fields

			/// <summary>
			/// OnAppLinkRequestReceived ignores any link that starts with neither this scheme nor
			/// BaseUrl.
			/// </summary>
			public const string CustomUrlScheme = "nuborntracker://";
			public const string BaseUrl = "https://www.tracker-site.example/nuborntracker/";
			/// <summary>
			/// The {0} slot takes the invite id. The built link starts with BaseUrl and carries the
			/// inviteId query value that App.ProcessInvite reads.
			/// </summary>
			public const string InviteUserUrl = BaseUrl + "linkUser.html?inviteId={0}";

			#endregion
		}

		public static class Headers
		{
			#region Fields

			public const string ZumoAuth = "X-ZUMO-AUTH";

			#endregion
		}
		
		public static class Height
		{
			#region Fields

			public const int ImperialHeightDecimalPoints = 2;
			public const int MetricHeightDecimalPoints = 0;

			#endregion
		}

		public static class Messages
		{
			#region Fields

			/// <summary>
			/// Each value is its own member name through nameof, so renaming a member changes the
			/// message text that senders and subscribers must agree on.
			/// </summary>
			public const string ChildrenModified = nameof(ChildrenModified);
			public const string DailyChildEventsModified = nameof(DailyChildEventsModified);
			public const string DailyGeneralEventsModified = nameof(DailyGeneralEventsModified);
			public const string SelectedChildChanged = nameof(SelectedChildChanged);
			public const string ProfileUpdated = nameof(ProfileUpdated);
			public const string ScrollToTimelineDate = nameof(ScrollToTimelineDate);
			public const string PlayAnimation = nameof(PlayAnimation);
			public const string ClientSyncStatusChanged = nameof(ClientSyncStatusChanged);
			public const string LanguageChanged = nameof(LanguageChanged);
			public const string AppResumed = nameof(AppResumed);
			public const string AppSleeping = nameof(AppSleeping);
			public const string ChangeCurrentTab = nameof(ChangeCurrentTab);
			public const string ThemeChanged = nameof(ThemeChanged);
			public const string AccountUpgraded = nameof(AccountUpgraded);
			public const string LoginChanged = nameof(LoginChanged);
			public const string LoadAdvertControl = nameof(LoadAdvertControl);
			
			#endregion
		}

		public static class Notifications
		{
			#region Fields

			public const string GeneralNotificationsChannel = "General";
			public const string ReminderNotificationsChannel = "ActivityReminders";
			public const string InProgressNotificationsChannel = "InProgressActivities";
			
			#endregion
		}

		public static class Regex
		{
			#region Fields

			/// <summary>
			/// The lazy +? stops at the first closing bracket, so in "Pro (A) (B)" it matches "(A)"
			/// rather than the whole "(A) (B)".
			/// </summary>
			public const string InAppPurchaseAppNameRegex = @"\(.+?\)";

			#endregion
		}

		public static class Resources
		{
			#region Fields

			public const string MaterialFrameThemeResourceName = "MaterialFrameTheme";
			public const string MaterialFrameBlurStyleResourceName = "MaterialFrameBlurStyle";
			
			#endregion
		}

		public static class SecureStorage
		{
			#region Fields

			public const string PushNotificationToken = nameof(PushNotificationToken);
			public const string InAppPurchaseTokens = nameof(InAppPurchaseTokens);
			#endregion
		}

		public static class Temperature
		{
			#region Fields

			public const double ImperialFever = 98.6;
			public const double MetricFever = 37;
			public const double MinimumImperial = 95;
			public const double MinimumMetric = 35;
			public const double MaximumImperial = 111;
			public const double MaximumMetric = 44;

			#endregion
		}

		public static class Volume
		{
			#region Fields
			
			public const double ImperialVolumeIncrementAmount = 0.5;
			public const int ImperialVolumeDecimalPoints = 2;
			public const double MetricVolumeIncrementAmount = 10;
			public const int MetricVolumeDecimalPoints = 0;
			
			#endregion
		}

		#endregion
	}
}
