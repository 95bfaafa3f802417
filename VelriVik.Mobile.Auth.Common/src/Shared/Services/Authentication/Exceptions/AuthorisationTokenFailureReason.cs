/*
 * Lists why an authorisation token can be unavailable: no login, or an expired token.
 */
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Exceptions
{
	[Preserve(AllMembers = true)]
	public enum AuthorisationTokenFailureReason
	{
		NotLoggedIn,
		TokenExpired
	}
}
