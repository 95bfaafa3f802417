/*
 * Request body for both Apple login routes, carrying Apple's ID token and authorization code.
 */
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request
{
	[Preserve(AllMembers = true)]
	public class AppleLoginRequest
	{
		public string IdToken { get; set; }
		public string AuthorizationCode { get; set; }
	}
}
