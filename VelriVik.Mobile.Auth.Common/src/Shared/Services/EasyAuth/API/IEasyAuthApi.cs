/*
 * Refit builds an HTTP client from these declarations. Each provider login posts a JSON body to
 * /.auth/login/{provider} and returns a token response. Refresh and logout instead send the
 * session token in the X-ZUMO-AUTH header. Every call accepts a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Response;
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API
{
	[Preserve(AllMembers = true)]
	public interface IEasyAuthApi
	{
		[Post("/.auth/logout")]
		Task Logout([Header("X-ZUMO-AUTH")] string authToken, CancellationToken cancellationToken);
		
		[Get("/.auth/refresh")]
		Task<EasyAuthTokenResponse> RefreshToken([Header("X-ZUMO-AUTH")] string authToken, CancellationToken cancellationToken);
		
		/// <summary>
		/// buffered: true makes Refit serialise the body in full before sending, so the request
		/// carries a known length instead of being streamed.
		/// </summary>
		[Post("/.auth/login/facebook")]
		Task<EasyAuthTokenResponse> LoginFacebook([Body(buffered: true)] FacebookLoginRequest request, CancellationToken cancellationToken);
		
		/// <summary>
		/// The access_type=offline query asks Google for offline access, so that a refresh token
		/// can be issued.
		/// </summary>
		[Post("/.auth/login/google?access_type=offline")]
		Task<EasyAuthTokenResponse> LoginGoogle([Body(buffered: true)] GoogleLoginRequest request, CancellationToken cancellationToken);
		
		/// <summary>
		/// The appleweb and apple routes are separate but take the same AppleLoginRequest body.
		/// </summary>
		[Post("/.auth/login/appleweb")]
		Task<EasyAuthTokenResponse> LoginAppleWeb([Body(buffered: true)] AppleLoginRequest request, CancellationToken cancellationToken);
		
		[Post("/.auth/login/apple")]
		Task<EasyAuthTokenResponse> LoginApple([Body(buffered: true)] AppleLoginRequest request, CancellationToken cancellationToken);
	}
}
