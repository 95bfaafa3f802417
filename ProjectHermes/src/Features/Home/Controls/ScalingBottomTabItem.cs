/*
 * A bottom tab item that bounces when it becomes selected. It scales down to 0.8 and back to 1.0,
 * taking 90 ms each way, with sine easing.
 */
using System.Runtime.CompilerServices;
using Sharpnado.Tabs;
using VelriVik.Common.TaskMonitor;
using Xamarin.Forms;

namespace ProjectHermes.Features.Home.Controls
{
    public class ScalingBottomTabItem: BottomTabItem
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof (IsSelected))
            {
                Animate(IsSelected);
            }
        }

        private void Animate(bool isSelected)
        {
            // Deselection triggers no animation.
            if (isSelected)
            {
                // The awaited animation is handed to TaskMonitor, so the property change
                // notification is not blocked by it.
                TaskMonitor.Create(async () =>
                {
                    await this.ScaleTo(0.8, 90, Easing.SinInOut);
                    await this.ScaleTo(1.0, 90, Easing.SinInOut);
                });
            }
        }
    }
}
