/*
 * Checks the running app's signing certificates against a list of expected fingerprints.
 * RetrieveSignatures reads the certificates from the package manager. It uses signing info on API
 * 28 and later and the older signatures field before that. GenerateSignatureDigest turns each
 * certificate into a lowercase hex SHA-1 string. IsValid succeeds only when at least one digest
 * was produced and every produced digest appears in the expected list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content.PM;
using Java.Security;
using VelriVik.Mobile.Common.Shared.Services.App;
using Xamarin.Essentials;
using Build = Android.OS.Build;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Common.Platforms.Android.Services.App.AppIntegrityService))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Services.App
{
    public class AppIntegrityService : IAppIntegrityService
    {
        public bool IsValid(IList<string> signatures)
        {
            var appSignatures = RetrieveSignatures();
            return CheckSignatureExists(signatures, appSignatures);
        }

        private static IList<string> RetrieveSignatures()
        {
            try
            {
                var context = Platform.CurrentActivity ?? Platform.AppContext;
                if (context == null)
                {
                    return new List<string>();
                }

                PackageInfo? packageInfo;
                // From API 28 on, the SigningCertificates flag is used. With several signers, the
                // APK's current signers are hashed; otherwise the signing certificate history is
                // hashed, which can include earlier rotated certificates.
                if ((int)Build.VERSION.SdkInt >= 28)
                {
#pragma warning disable CA1416
                    packageInfo = context.PackageManager?.GetPackageInfo(context.PackageName ?? "", PackageInfoFlags.SigningCertificates);
#pragma warning restore CA1416

                    // ReSharper disable once HeuristicUnreachableCode
                    if (packageInfo?.SigningInfo == null)
                    {
                        return new List<string>();
                    }

                    if (packageInfo.SigningInfo.HasMultipleSigners)
                    {
                        return GenerateSignatureDigest(packageInfo?.SigningInfo?.GetApkContentsSigners());
                    }

                    return GenerateSignatureDigest(packageInfo.SigningInfo.GetSigningCertificateHistory());
                }

#pragma warning disable CA1416
                packageInfo = context.PackageManager?.GetPackageInfo(context.PackageName ?? "", PackageInfoFlags.Signatures);
#pragma warning restore CA1416

                if (packageInfo?.Signatures is null || packageInfo.Signatures.Count == 0 || packageInfo.Signatures[0] is null)
                {
                    return new List<string>();
                }

                return GenerateSignatureDigest(packageInfo.Signatures);
            }
            catch (PackageManager.NameNotFoundException)
            {
                // A missing package gives an empty list, as a missing context or missing signing
                // data does, and CheckSignatureExists treats an empty list as invalid.
                return new List<string>();
            }
        }

        private static IList<string> GenerateSignatureDigest(IList<global::Android.Content.PM.Signature> signatureList)
        {
            return signatureList == null
                ? throw new ArgumentNullException(nameof(signatureList))
                : signatureList.Where(signature => signature != null).Select(GenerateSignatureDigest).ToList();
        }

        private static string GenerateSignatureDigest(global::Android.Content.PM.Signature signature)
        {
            if (signature is null)
            {
                throw new ArgumentNullException(nameof(signature));
            }

            var byteArray = signature.ToByteArray();
            try
            {
                var messageDigest = MessageDigest.GetInstance("SHA1");
                var hash = messageDigest.Digest(byteArray ?? Array.Empty<byte>());
                // Each byte becomes two hex digits, so a 20-byte SHA-1 hash yields a 40-character
                // string; for example, byte 0x0a is written as "0a".
                var hexString = new StringBuilder(hash.Length * 2);
                foreach (var t in hash)
                {
                    hexString.AppendFormat("{0:x2}", t);
                }

                return hexString.ToString().ToLowerInvariant();
            }
            catch
            {
                // A digest failure returns an empty string. It still counts as an app signature,
                // so IsValid is false unless the expected list contains an empty string.
                return "";
            }
        }

        private static bool CheckSignatureExists(IList<string> signatures, IList<string> appSignatures)
        {
            // The comparison is exact and case-sensitive, so expected entries must be lowercase
            // hex. Extra expected entries are allowed, but every app digest must be listed.
            return appSignatures.Count > 0 && appSignatures.All(signatures.Contains);
        }
    }
}
