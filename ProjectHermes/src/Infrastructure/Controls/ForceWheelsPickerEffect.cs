/*
 * Routing effect tied by its name string to a matching platform picker effect.
 */
using Xamarin.Forms;

namespace ProjectHermes.Infrastructure.Controls
{
    public class ForceWheelsPickerEffect : RoutingEffect
    {
        public ForceWheelsPickerEffect() 
            : base("ProjectHermes.ForceWheelsPickerEffect")
        {
        }
    }
}
