using System;
using VelriVik.Common.Providers;

namespace VelriVik.Common.Authentication
{
    public class JsonWebToken
    {
        private readonly DateTimeOffset? _expires;

        public JsonWebToken(DateTimeOffset? expires)
        {
            _expires = expires;
        }

        /// <summary>
        /// True once the token's exp has passed; a token without exp never expires.
        /// </summary>
        public bool IsExpired => _expires.HasValue && _expires.Value <= SystemTime.UtcNow;
    }
}
