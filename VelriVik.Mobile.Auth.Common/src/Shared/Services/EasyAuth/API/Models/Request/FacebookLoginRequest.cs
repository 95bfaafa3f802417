/*
 * Request body for Facebook login, carrying only the Facebook access token.
 */
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request
{
	[Preserve(AllMembers = true)]
	public class FacebookLoginRequest
	{
		public string AccessToken { get; set; }
	}
}
