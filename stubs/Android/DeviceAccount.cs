// Stand-in for Google Play services' and Facebook's sign-in: the stand-in device's own account, which every sign-in picks, and the files where sign-ins are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Android
{
    internal static class DeviceAccount
    {
        internal static string Name => Environment.UserName;

        internal static string Email => Name + "@localhost";

        /// <summary>
        /// A numeric user id, fixed for this device's user at each provider.
        /// </summary>
        internal static string Id(string provider) =>
            new BigInteger(SHA1.HashData(Encoding.UTF8.GetBytes(provider + ":" + Name)).Take(9).ToArray(), isUnsigned: true).ToString();

        internal static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        /// <summary>
        /// An unsigned JWT with the given claims, as the server stand-in reads its user from "sub".
        /// </summary>
        internal static string UnsignedJwt(object claims) => Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonSerializer.Serialize(claims)) + ".";

        internal static Dictionary<string, string> Load(string name)
        {
            var path = FilePath(name);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : null;
        }

        internal static void Save(string name, Dictionary<string, string> values)
        {
            if (values == null)
            {
                File.Delete(FilePath(name));
            }
            else
            {
                File.WriteAllText(FilePath(name), JsonSerializer.Serialize(values));
            }
        }

        private static string FilePath(string name) => Path.Combine(DeviceFolder.SubFolder("accounts"), name + ".json");

        private static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
