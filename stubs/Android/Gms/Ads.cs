// Stand-in for Xamarin.GooglePlayServices.Ads: the AdMob banner view. No ad network is reachable from the stand-in device, so no ad ever loads.
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context)
        {
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        /// <summary>
        /// Ignores the request, so no ad listener hears of a load or a failure, where the real
        /// AdView reports one or the other.
        /// </summary>
        public void LoadAd(AdRequest adRequest)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }

    public sealed class AdSize : Java.Lang.Object
    {
        private AdSize()
        {
        }

        public static AdSize Banner { get; } = new AdSize();

        public static AdSize SmartBanner { get; } = new AdSize();
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        private AdRequest()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }
}
