// Stand-in for Azure App Service authentication (EasyAuth) and Apple's token endpoint: trusts the token a
// sign-in stand-in gave and issues JWTs signed (HMAC-SHA256) with a key the server makes at start.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace HermesApi
{
    public class SessionTokens
    {
        private const string Issuer = "HermesApi";

        private readonly JsonWebTokenHandler _handler = new JsonWebTokenHandler();
        private readonly SymmetricSecurityKey _key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        private readonly ConcurrentDictionary<string, bool> _loggedOutSessions = new ConcurrentDictionary<string, bool>();
        private readonly TimeSpan _lifetime;
        private readonly TimeSpan _refreshWindow;

        /// <summary>
        /// A session token lasts lifetime; an expired one may still be refreshed within refreshWindow
        /// of its expiry, as App Service allows.
        /// </summary>
        public SessionTokens(TimeSpan lifetime, TimeSpan refreshWindow)
        {
            _lifetime = lifetime;
            _refreshWindow = refreshWindow;
        }

        /// <summary>
        /// A JWT (Google's id token and server auth code, Facebook's access token and Apple's id
        /// token are JWTs) names its user in "sub"; any other token is the sign-in stand-in's own
        /// handle for its user.
        /// </summary>
        public string UserIdFromProviderToken(string providerToken)
        {
            return _handler.CanReadToken(providerToken) && !string.IsNullOrEmpty(_handler.ReadJsonWebToken(providerToken).Subject)
                ? _handler.ReadJsonWebToken(providerToken).Subject
                : providerToken;
        }

        /// <summary>
        /// A session token for the user; sessionId carries over on refresh so that logout ends the
        /// whole session.
        /// </summary>
        public string Issue(string userId, string provider, string sessionId = null)
        {
            return Create(new Dictionary<string, object>
            {
                ["sub"] = userId,
                ["idp"] = provider,
                ["sid"] = sessionId ?? Guid.NewGuid().ToString(),
            }, _lifetime);
        }

        /// <summary>
        /// Tokens standing for Apple's (id, access, refresh) answer to an authorisation code.
        /// </summary>
        public (string IdToken, string AccessToken, string RefreshToken) IssueAppleTokens(string userId)
        {
            string Token(string use) => Create(new Dictionary<string, object> { ["sub"] = userId, ["token_use"] = use }, TimeSpan.FromDays(1));
            return (Token("id"), Token("access"), Token("refresh"));
        }

        /// <summary>
        /// The session token's claims, or null when it is missing, forged, logged out or expired
        /// (expired is accepted within the refresh window when allowExpired).
        /// </summary>
        public async Task<JsonWebToken> Read(string token, bool allowExpired = false)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return null;
            }

            var result = await _handler.ValidateTokenAsync(token, new TokenValidationParameters
            {
                ValidIssuer = Issuer,
                ValidateAudience = false,
                IssuerSigningKey = _key,
                ValidateLifetime = !allowExpired,
                ClockSkew = TimeSpan.Zero,
            });
            if (!result.IsValid || !(result.SecurityToken is JsonWebToken jwt) || !jwt.TryGetPayloadValue("sid", out string sessionId) || _loggedOutSessions.ContainsKey(sessionId))
            {
                return null;
            }

            return allowExpired && jwt.ValidTo.Add(_refreshWindow) < DateTime.UtcNow ? null : jwt;
        }

        public void LogOut(JsonWebToken token)
        {
            _loggedOutSessions[token.GetPayloadValue<string>("sid")] = true;
        }

        private string Create(Dictionary<string, object> claims, TimeSpan lifetime)
        {
            var now = DateTime.UtcNow;
            return _handler.CreateToken(new SecurityTokenDescriptor
            {
                Issuer = Issuer,
                Claims = claims,
                IssuedAt = now,
                NotBefore = now,
                Expires = now.Add(lifetime),
                SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.HmacSha256),
            });
        }
    }
}
