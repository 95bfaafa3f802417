// Stand-in for Mono.Android: Android.Content.PM, the package manager of the stand-in device.
using System;
using System.Collections.Generic;
using Android.Util;

namespace Android.Content.PM
{
    public class PackageManager
    {
        /// <summary>
        /// The app is the only package installed, and it is not signed: nothing on this machine
        /// carries a signing certificate, so the package's signing info is empty.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != DeviceFolder.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }

            return new PackageInfo();
        }

        public class NameNotFoundException : AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo
    {
        public SigningInfo SigningInfo => null;

        public IList<Signature> Signatures { get; } = new List<Signature>();
    }

    public class SigningInfo
    {
        private readonly Signature[] _signers = Array.Empty<Signature>();

        public bool HasMultipleSigners => _signers.Length > 1;

        public Signature[] GetApkContentsSigners() => _signers;

        public Signature[] GetSigningCertificateHistory() => _signers;
    }

    public class Signature
    {
        private readonly byte[] _certificate = Array.Empty<byte>();

        public byte[] ToByteArray() => (byte[])_certificate.Clone();
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Signatures = 0x40,
        SigningCertificates = 0x8000000,
    }

    public enum LaunchMode
    {
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}
