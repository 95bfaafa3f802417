/*
 * Routes calls to whichever of three sign-in services reports a session, and works that out again
 * on every read of AuthProvider. It asks Facebook, then Google, then Apple, so when more than one
 * reports a session the first one wins for tokens, profile and Logout. Only Login takes its
 * provider as an argument. When no one is signed in, the expiry, token and profile members return
 * false, an empty string or an empty profile instead of throwing.
 */
using System;
using System.Threading.Tasks;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication
{
	/// <summary>
	/// Signs in and out through one provider at a time; the current provider is whichever reports
	/// a session, so it survives a restart.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class AuthenticationManager : IAuthenticationManager
	{
		public AuthenticationManager(IFacebookAuthService facebookAuthService,
		                             IGoogleAuthService googleAuthService,
		                             IAppleAuthService appleAuthService,
		                             string googleServerClientId,
		                             string googleClientId)
		{
			FacebookAuthService = facebookAuthService;
			GoogleAuthService = googleAuthService;
			AppleAuthService = appleAuthService;

			// The Google service is given both client ids here, before any Login can reach it.
			// This class gives the other two services no setup.
			GoogleAuthService.Initialize(googleServerClientId, googleClientId);
		}

		public IFacebookAuthService FacebookAuthService { get; }
		public IGoogleAuthService GoogleAuthService { get; }
		public IAppleAuthService AppleAuthService { get; }

		public AuthProvider AuthProvider
		{
			get
			{
				if (FacebookAuthService.IsLoggedIn)
					return AuthProvider.Facebook;
				if (GoogleAuthService.IsLoggedIn)
					return AuthProvider.Google;
				if (AppleAuthService.IsLoggedIn)
					return AuthProvider.Apple;

				return AuthProvider.None;
			}
		}

		public bool IsLoggedIn => AuthProvider != AuthProvider.None;

		public bool IsIdTokenExpired => AuthProvider switch
		{
			AuthProvider.Facebook => FacebookAuthService.IsIdTokenExpired,
			AuthProvider.Google => GoogleAuthService.IsIdTokenExpired,
			AuthProvider.Apple => AppleAuthService.IsIdTokenExpired,
			_ => false
		};

		/// <summary>
		/// Only the Google login asks the endpoint for offline access, so only its session can be
		/// refreshed.
		/// </summary>
		public bool SupportsTokenRefresh => AuthProvider == AuthProvider.Google;

		/// <summary>
		/// When signed out, the token is an empty string, not null.
		/// </summary>
		public string IdToken => AuthProvider switch
		{
			AuthProvider.Facebook => FacebookAuthService.IdToken,
			AuthProvider.Google => GoogleAuthService.IdToken,
			AuthProvider.Apple => AppleAuthService.IdToken,
			_ => ""
		};

		/// <summary>
		/// For AuthProvider.None, or any value not listed, the throw expression fires before a task
		/// exists, so the caller gets the exception at once instead of a faulted task.
		/// </summary>
		public Task Login(AuthProvider authProvider) => authProvider switch
		{
			AuthProvider.Facebook => FacebookAuthService.Login(),
			AuthProvider.Google => GoogleAuthService.Login(),
			AuthProvider.Apple => AppleAuthService.Login(),
			_ => throw new ArgumentOutOfRangeException(nameof(authProvider), authProvider, "No provider to sign in with")
		};

		public void Logout()
		{
			// Only the first provider that reports a session is signed out; with no session,
			// nothing happens.
			switch (AuthProvider)
			{
				case AuthProvider.Facebook:
					FacebookAuthService.Logout();
					break;
				case AuthProvider.Google:
					GoogleAuthService.Logout();
					break;
				case AuthProvider.Apple:
					AppleAuthService.Logout();
					break;
			}
		}

		/// <summary>
		/// Signed out, this gives an empty profile with AuthProvider.None.
		/// </summary>
		public Task<AuthProfile> RetrieveUserProfile() => AuthProvider switch
		{
			AuthProvider.Facebook => FacebookAuthService.RetrieveUserProfile(),
			AuthProvider.Google => Task.FromResult(GoogleAuthService.RetrieveUserProfile()),
			AuthProvider.Apple => AppleAuthService.RetrieveUserProfile(),
			_ => Task.FromResult(new AuthProfile())
		};
	}
}
