/*
 * Hides the session token behind asynchronous calls to fetch it, end the session and check whether
 * it has expired.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth
{
	[Preserve(AllMembers = true)]
	public interface IEasyAuthService
	{
		Task<string> RetrieveToken();

		Task Logout();

		Task<bool> IsTokenExpired();
	}
}
