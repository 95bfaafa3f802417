/*
 * Holds the app's fixed settings as constants grouped in nested static classes, read by name from
 * elsewhere, such as the App Center ids that App combines at start in release builds. Only the two
 * Connectivity members are computed. They are properties, not fields, so the environment variable
 * is read again on every access, and a change to it shows up in later reads.
 */
using System.Collections.Generic;

using Serilog.Events;

using VelriVik.Common.Enums;

namespace ProjectHermes
{
	public static class AppSettings
	{
		#region Sub Classes

		public static class Advertising
		{
			#region Fields

			public const string HomeScreenAndroidAdUnitId = "YOUR_ANDROID_AD_UNIT_ID";
			public const string HomeScreeniOSAdUnitId = "YOUR_IOS_AD_UNIT_ID";
			
			#endregion
		}
		
		public static class Application
		{
			#region Fields

			public const string AppleAppId = "YOUR_APPLE_APP_ID";
			public const string AndroidAppId = "com.velrivik.projecthermes";

			#endregion
		}

		/// <summary>
		/// App.InitializeAppCenter joins these into one "android=…;ios=…" string, and only in
		/// builds without DEBUG.
		/// </summary>
		public static class AppCenter
		{
			#region Fields

			public const string AndroidAppID = "YOUR_ANDROID_APP_CENTER_ID";
			public const string iOSAppID = "YOUR_IOS_APP_CENTER_ID";

			#endregion
		}

		public static class Authentication
		{
			#region Fields
	
			public const string GoogleServerClientId = "YOUR_GOOGLE_SERVER_CLIENT_ID";
			public const string iOSGoogleClientId = "YOUR_IOS_GOOGLE_CLIENT_ID";
	
			#endregion
		}
		
		public static class Connectivity
		{
			#region Fields
			
			/// <summary>
			/// The server's base address, for the app and its background worker; HERMES_API_URL,
			/// when set, names another server.
			/// </summary>
			public static string AzureFunctionBaseAddress => System.Environment.GetEnvironmentVariable("HERMES_API_URL") ?? "https://tracker-api.example/";
			/// <summary>
			/// This is plain concatenation, so the result forms a proper path only when the base
			/// address ends with a slash, as the default does.
			/// </summary>
			public static string AzureFunctionAppleAuthUrl => AzureFunctionBaseAddress + "api/auth/apple/generateUrl";
		
			#endregion
		}

		public static class General
		{
			#region Fields

			/// <summary>
			/// This member shares its name with its enum type. The type comes from the VelriVik
			/// enums, not System.Environment.
			/// </summary>
			public const Environment Environment = Environment.Production;
			public const LogEventLevel MinimumLogLevel = LogEventLevel.Information;

			#endregion
		}

		public static class Security
		{
			#region Fields

			public static readonly IList<string> ValidAndroidAppSignatures = new List<string>
			{
				"935823053164d5781773fcd20fbfb68f222c5a92",

				"35c4b167a1af34450c3d41d2ad0d6733653cb56e",

				"bf8515b6ae06b9d434e391fedd1843570505914a"
			};

			#endregion
		}

		#endregion
	}
}
