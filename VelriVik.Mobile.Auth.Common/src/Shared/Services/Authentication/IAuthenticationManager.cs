/*
 * Gives one entry point over Facebook, Google and Apple sign-in. It exposes each provider's
 * service and which provider is in use. It also exposes the login state, ID token expiry and
 * refresh support, the ID token itself, and calls to log in with a chosen provider, log out and
 * fetch the user profile.
 */
using System.Threading.Tasks;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication
{
	[Preserve(AllMembers = true)]
	public interface IAuthenticationManager
	{
		IFacebookAuthService FacebookAuthService { get; }
		IGoogleAuthService GoogleAuthService { get; }
		IAppleAuthService AppleAuthService { get; }

		AuthProvider AuthProvider { get; }

		bool IsLoggedIn { get; }
		bool IsIdTokenExpired { get; }
		bool SupportsTokenRefresh { get; }

		string IdToken { get; }
		
		Task Login(AuthProvider authProvider);
		
		void Logout();
		
		Task<AuthProfile> RetrieveUserProfile();
	}
}
