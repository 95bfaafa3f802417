/*
 * Describes Apple sign-in, which can run natively or through a pluggable web service, and keeps
 * the ID, refresh and access tokens.
 */
using System;
using System.Threading.Tasks;
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	[Preserve(AllMembers = true)]
	public interface IAppleAuthService
	{
		IAppleWebAuthService AppleWebAuthService { get; set; }
		bool IsUsingWebAuth { get; }
		
		bool IsLoggedIn { get; }
		bool IsIdTokenExpired { get; }
		
		string IdToken { get; }
		string RefreshToken { get; }
		string AccessToken { get; }


		/// <summary>
		/// Supplied by the caller; it receives a code string and returns the refresh token first,
		/// then the access token.
		/// </summary>
		Func<string, Task<(string refreshToken, string accessToken)>> ExchangeAuthCodeTokenFunc { get; set; }
		
		Task<AuthProfile> Login();
		
		void Logout();
		
		Task<AuthProfile> RetrieveUserProfile();
	}
}
