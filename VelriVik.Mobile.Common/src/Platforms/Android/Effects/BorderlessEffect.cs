/*
 * Exports a Xamarin.Forms platform effect that clears the native Android control's background
 * drawable when attached. Any border or underline that drawable painted disappears, and a failure
 * is logged instead of thrown.
 */
using System;
using VelriVik.Mobile.Common.Platforms.Android.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(BorderlessEffect), nameof(BorderlessEffect))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Effects
{
    public class BorderlessEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                Control.Background = null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "Unable to Attach BorderlessEffect : {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Nothing is restored here, so the background stays cleared after the effect is detached.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
