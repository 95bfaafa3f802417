using System;
using System.Text;
using System.Text.Json;

namespace VelriVik.Common.Authentication
{
    public static class JsonWebTokenDecoder
    {
        /// <summary>
        /// Reads the payload (the second part) of a JWT; its signature is not checked. A token
        /// that is not a JWT throws.
        /// </summary>
        public static JsonWebToken Decode(string jwt)
        {
            var parts = jwt.Split('.');

            if (parts.Length < 2)
            {
                throw new FormatException("The token is not a JSON web token");
            }

            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

            using (var document = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))))
            {
                DateTimeOffset? expires = null;

                if (document.RootElement.TryGetProperty("exp", out var exp))
                {
                    expires = DateTimeOffset.FromUnixTimeSeconds((long)exp.GetDouble());
                }

                return new JsonWebToken(expires);
            }
        }
    }
}
