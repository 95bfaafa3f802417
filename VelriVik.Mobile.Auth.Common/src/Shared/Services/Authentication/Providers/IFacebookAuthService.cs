/*
 * Describes Facebook sign-in: login state, ID token expiry, asynchronous login and profile
 * retrieval, and a synchronous logout.
 */
using System.Threading.Tasks;
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	[Preserve(AllMembers = true)]
	public interface IFacebookAuthService
	{
		bool IsLoggedIn { get; }
		bool IsIdTokenExpired { get; }

		string IdToken { get; }
		
		Task Login();
		
		void Logout();
		
		Task<AuthProfile> RetrieveUserProfile();
	}
}
