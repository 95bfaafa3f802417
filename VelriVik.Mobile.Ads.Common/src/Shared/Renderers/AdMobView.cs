/*
 * Defines the cross-platform ad element: bindable AdUnitId and AdType properties that a platform
 * renderer reads to build the native ad. AdType defaults to Banner and has only a getter.
 */
using Xamarin.Forms;

namespace VelriVik.Mobile.Ads.Common.Shared.Renderers
{
    public class AdMobView : View
    {

        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);
        public static readonly BindableProperty AdTypeProperty = BindableProperty.Create(nameof(AdType), typeof(AdType), typeof(AdMobView), AdType.Banner);

        public string AdUnitId
        {
            get { return (string) GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }

        public AdType AdType
        {
            get { return (AdType) GetValue(AdTypeProperty); }
        }

    }

    public enum AdType
    {
        /// <summary>
        /// Numbering starts at 1, so default(AdType) matches no member.
        /// </summary>
        Banner = 1,

        SmartBanner = 2
    }
}
