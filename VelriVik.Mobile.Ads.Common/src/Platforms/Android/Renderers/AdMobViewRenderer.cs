/*
 * Renders the shared AdMobView on Android as a Google Mobile Ads AdView. When an element first
 * attaches and no native control exists yet, it builds the AdView: size from the element's AdType,
 * its ad unit id, full-parent layout and an immediate ad request. It then sets the element's
 * HeightRequest to a banner height derived from the ad type and the screen. Later ad unit id
 * changes reach the native view only while it still has no id.
 */
using System;
using Android.Content;
using Android.Gms.Ads;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using VelriVik.Mobile.Ads.Common.Shared.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AdMobView), typeof(VelriVik.Mobile.Ads.Common.Platforms.Android.Renderers.AdMobViewRenderer))]

namespace VelriVik.Mobile.Ads.Common.Platforms.Android.Renderers
{
    public class AdMobViewRenderer : ViewRenderer<VelriVik.Mobile.Ads.Common.Shared.Renderers.AdMobView, global::Android.Gms.Ads.AdView>
    {
        public AdMobViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<VelriVik.Mobile.Ads.Common.Shared.Renderers.AdMobView> e)
        {
            base.OnElementChanged(e);

            // The Control null check keeps a second AdView from being created when a new element
            // replaces an old one on the same renderer.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateAdView(e));
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The id is copied only while the native view has none, so an id set when the view was
            // created is never overwritten.
            if (e.PropertyName == VelriVik.Mobile.Ads.Common.Shared.Renderers.AdMobView.AdUnitIdProperty.PropertyName && string.IsNullOrWhiteSpace(Control.AdUnitId))
            {
                Control.AdUnitId = Element.AdUnitId;
            }
        }

        private global::Android.Gms.Ads.AdView CreateAdView(ElementChangedEventArgs<VelriVik.Mobile.Ads.Common.Shared.Renderers.AdMobView> element)
        {
            var nativeAdView = new global::Android.Gms.Ads.AdView(Context);

            nativeAdView.AdSize = DetermineAdSize(Element.AdType);
            nativeAdView.AdUnitId = Element.AdUnitId;
            nativeAdView.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.MatchParent, global::Android.Widget.LinearLayout.LayoutParams.MatchParent);
            // Size and unit id are assigned first because the request is sent right away.
            nativeAdView.LoadAd((new global::Android.Gms.Ads.AdRequest.Builder()).Build());

            // An unknown AdType never gets here, because DetermineAdSize has already thrown for
            // it.
            element.NewElement.HeightRequest = DetermineBannerHeight();

            return nativeAdView;
        }

        private static global::Android.Gms.Ads.AdSize DetermineAdSize(AdType adType)
        {
            global::Android.Gms.Ads.AdSize adSize;

            switch (adType)
            {
                case AdType.Banner:
                    adSize = global::Android.Gms.Ads.AdSize.Banner;
                    break;

                case AdType.SmartBanner:
                    adSize = global::Android.Gms.Ads.AdSize.SmartBanner;
                    break;

                default:
                    // Throws for values with no enum member, such as (AdType)0.
                    throw new ArgumentOutOfRangeException(nameof(adType), adType, null);
            }

            return adSize;
        }

        private int DetermineBannerHeight()
        {
            switch (Element.AdType)
            {
                case AdType.Banner:
                    return 50;

                case AdType.SmartBanner:
                    // Converts pixels to device-independent units, e.g. 1920 px / density 3.0 =
                    // 640.
                    var dimensions = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

                    // Up to 400 gives 32, 401 to 720 gives 50 (640 lands here), and above 720
                    // gives 90.
                    return dimensions <= 400 ? 32 :
                          dimensions > 400 && dimensions <= 720 ? 50 : 90;

                default:
                    return 50;
            }
        }

    }
}
