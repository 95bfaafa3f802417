/*
 * Maps the shared LabelShadowEffect's attached properties onto an Android TextView's shadow layer.
 * Radius, colour and X/Y offset are read from the element into cached fields. Every update ends
 * with UpdateControl, which pushes all four cached values in one SetShadowLayer call. On attach,
 * all three values are read before the first push. After that, a property change rereads only the
 * changed value and reuses the cached rest.
 */
using System;
using System.ComponentModel;
using AColor = Android.Graphics.Color;
using ALabel = Android.Widget.TextView;
using AView = Android.Views.View;
using VelriVik.Mobile.Common.Platforms.Android.Effects;
using VelriVik.Mobile.Common.Shared.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("VelriVik")]
[assembly: ExportEffect(typeof(LabelShadowEffectRouter), nameof(LabelShadowEffect))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Effects
{
    public class LabelShadowEffectRouter : PlatformEffect
    {
        /// <summary>
        /// Null when the native control is not a TextView; in that case every UpdateControl call
        /// does nothing.
        /// </summary>
        private ALabel? _control;
        /// <summary>
        /// Black until UpdateColor runs. SetShadowLayer needs every value at once, so each field
        /// keeps the last value read from the element.
        /// </summary>
        private AColor _color = AColor.Black;
        private float _radius;
        private float _distanceX;
        private float _distanceY;

        protected override void OnAttached()
        {
            try
            {
                _control = Control as ALabel;

                UpdateRadius();
                UpdateColor();
                UpdateOffset();
                UpdateControl();
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "Unable to Attach LabelShadowEffect : {Message}", ex.Message);
            }
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            if (args.PropertyName == LabelShadowEffect.RadiusProperty.PropertyName)
            {
                UpdateRadius();
                UpdateControl();
                return;
            }

            if (args.PropertyName == LabelShadowEffect.ColorProperty.PropertyName)
            {
                UpdateColor();
                UpdateControl();
                return;
            }

            // X and Y share one UpdateOffset, so a change to either rereads both. Any other
            // property name is ignored.
            if (args.PropertyName != LabelShadowEffect.DistanceXProperty.PropertyName && args.PropertyName != LabelShadowEffect.DistanceYProperty.PropertyName)
            {
                return;
            }

            UpdateOffset();
            UpdateControl();
        }

        private void UpdateControl()
        {
            _control?.SetShadowLayer(_radius, _distanceX, _distanceY, _color);
        }

        private void UpdateRadius()
        {
            _radius = (float)LabelShadowEffect.GetRadius(Element);
        }

        private void UpdateColor()
        {
            _color = LabelShadowEffect.GetColor(Element).ToAndroid();
        }

        private void UpdateOffset()
        {
            _distanceX = (float)LabelShadowEffect.GetDistanceX(Element);
            _distanceY = (float)LabelShadowEffect.GetDistanceY(Element);
        }
    }
}
