/*
 * Stores shadow settings as attached properties on any bindable object. Only HasShadow acts when
 * it changes: it adds or removes one routing effect on a view. The radius, colour and X/Y offsets
 * just hold values for the platform effect to read, so they can be set before or after HasShadow.
 */
using System.Linq;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Effects
{
    /// <summary>
    /// Attached shadow settings for a label. HasShadow adds or removes the routing effect that the
    /// platform exports as group "VelriVik" with the name "LabelShadowEffect".
    /// </summary>
    public static class LabelShadowEffect
    {
        /// <summary>
        /// Only this property has a change callback; the other four keep plain defaults of radius
        /// 0, black colour and zero offsets.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.CreateAttached("HasShadow", typeof(bool), typeof(LabelShadowEffect), false, propertyChanged: OnHasShadowChanged);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(LabelShadowEffect), 0d);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(LabelShadowEffect), Color.Black);

        public static readonly BindableProperty DistanceXProperty =
            BindableProperty.CreateAttached("DistanceX", typeof(double), typeof(LabelShadowEffect), 0d);

        public static readonly BindableProperty DistanceYProperty =
            BindableProperty.CreateAttached("DistanceY", typeof(double), typeof(LabelShadowEffect), 0d);

        public static bool GetHasShadow(BindableObject view) => (bool)view.GetValue(HasShadowProperty);

        public static void SetHasShadow(BindableObject view, bool value) => view.SetValue(HasShadowProperty, value);

        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);

        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);

        public static double GetDistanceX(BindableObject view) => (double)view.GetValue(DistanceXProperty);

        public static void SetDistanceX(BindableObject view, double value) => view.SetValue(DistanceXProperty, value);

        public static double GetDistanceY(BindableObject view) => (double)view.GetValue(DistanceYProperty);

        public static void SetDistanceY(BindableObject view, double value) => view.SetValue(DistanceYProperty, value);

        private static void OnHasShadowChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Bindable objects that are not views have no Effects collection, so setting HasShadow
            // on them does nothing.
            if (!(bindable is View view))
            {
                return;
            }

            // The existing effect is looked up first, so setting true twice does not add a second
            // effect and setting false removes the very instance that was added.
            var shadowEffect = view.Effects.OfType<LabelShadowRoutingEffect>().FirstOrDefault();

            // True with no effect adds one, false with an effect removes it, and the other two
            // cases leave Effects unchanged.
            if ((bool)newValue && shadowEffect == null)
            {
                view.Effects.Add(new LabelShadowRoutingEffect());
            }
            else if (!(bool)newValue && shadowEffect != null)
            {
                view.Effects.Remove(shadowEffect);
            }
        }

        /// <summary>
        /// The class is private, so the OfType lookup above only ever finds effects that this class
        /// added.
        /// </summary>
        private class LabelShadowRoutingEffect : RoutingEffect
        {
            public LabelShadowRoutingEffect() : base("VelriVik.LabelShadowEffect")
            {
            }
        }
    }
}
