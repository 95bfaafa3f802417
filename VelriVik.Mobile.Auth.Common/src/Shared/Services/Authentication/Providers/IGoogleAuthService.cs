/*
 * Describes Google sign-in, set up by Initialize with a server client ID and a client ID. Besides
 * the ID token it exposes a server auth code, and its profile lookup is synchronous.
 */
using System.Threading.Tasks;
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
    [Preserve(AllMembers = true)]
    public interface IGoogleAuthService
    {
        void Initialize(string serverClientId, string clientId);
        
        bool IsLoggedIn { get; }
        bool IsIdTokenExpired { get; }

        string IdToken { get; }
        string ServerAuthCode { get; }

        Task Login();

        void Logout();

        AuthProfile RetrieveUserProfile();
    }
}
