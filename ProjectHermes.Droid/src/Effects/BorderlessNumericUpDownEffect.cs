/*
 * Removes the default background from each EditText directly inside the native control when the
 * effect attaches. It is exported for Xamarin.Forms as
 * "ProjectHermes.BorderlessNumericUpDownEffect". Detaching does nothing, so the removed
 * backgrounds are not restored.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ProjectHermes.Droid.Effects;
using Serilog;
using VelriVik.Common.Attributes;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("ProjectHermes")]
[assembly: Xamarin.Forms.ExportEffect(typeof(BorderlessNumericUpDownEffect), nameof(BorderlessNumericUpDownEffect))]

namespace ProjectHermes.Droid.Effects
{
    [Preserve(AllMembers = true)]
    public class BorderlessNumericUpDownEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // Only direct children are scanned, so an EditText nested deeper in the hierarchy
                // keeps its background.
                if (Control is ViewGroup androidEditText)
                {
                    for (int i = 0; i < androidEditText.ChildCount; i++)
                    {
                        if (androidEditText.GetChildAt(i) is EditText child)
                        {
                            child.Background = null;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged instead of rethrown, so it does not propagate out of
                // OnAttached.
                Log.Logger.Error(ex, "Unable to Attach BorderlessNumericUpDownEffect : {Message}", ex.Message);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
