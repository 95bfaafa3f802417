using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Effects
{
    /// <summary>
    /// Resolves to a platform effect exported as group "VelriVik" with the name "BorderlessEffect".
    /// Each platform needs a matching export, or the effect does nothing.
    /// </summary>
    public class BorderlessEffect : RoutingEffect
    {
        public BorderlessEffect() : base("VelriVik.BorderlessEffect")
        {
        }
    }
}
