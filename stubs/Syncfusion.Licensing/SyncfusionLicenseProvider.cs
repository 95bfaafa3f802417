// Stand-in for Syncfusion.Licensing: the licence key the app registers is kept; no key is ever accepted as
// valid and none is made.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string _licenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            _licenseKey = licenseKey;
        }
    }
}
