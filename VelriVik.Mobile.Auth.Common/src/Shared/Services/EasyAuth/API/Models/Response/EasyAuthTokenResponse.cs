using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Response
{
	/// <summary>
	/// What the hosted endpoint answers to a login or refresh; the session token goes in
	/// X-ZUMO-AUTH.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class EasyAuthTokenResponse
	{
		public string AuthenticationToken { get; set; }
	}
}
