/*
 * Describes web-based Apple sign-in: Login returns the profile with all three tokens, and Callback
 * takes the tokens and reports a bool.
 */
using System.Threading.Tasks;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	public interface IAppleWebAuthService
	{
		bool Callback(string idToken, string refreshToken, string accessToken);
		Task<(AuthProfile profile, string idToken, string refreshToken, string accessToken)> Login();
	}
}
