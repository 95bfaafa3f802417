/*
 * Request body for Google login, which sends an authorization code rather than a token.
 */
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request
{
	[Preserve(AllMembers = true)]
	public class GoogleLoginRequest
	{
		public string AuthorizationCode { get; set; }
	}
}
