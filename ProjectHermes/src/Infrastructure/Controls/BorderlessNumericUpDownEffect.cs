/*
 * Resolves to the platform effect registered under the name passed to base.
 */
using Xamarin.Forms;

namespace ProjectHermes.Infrastructure.Controls
{
    public class BorderlessNumericUpDownEffect : RoutingEffect
    {
        public BorderlessNumericUpDownEffect()
            : base("ProjectHermes.BorderlessNumericUpDownEffect")
        {
        }
    }
}
