/*
 * Enumerates the sign-in providers; None is zero, so it is also the default value.
 */
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	[Preserve(AllMembers = true)]
	public enum AuthProvider
	{
		None,
		Facebook,
		Google,
		Apple
	}
}
