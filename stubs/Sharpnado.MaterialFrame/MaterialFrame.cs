// Stand-in for Sharpnado.MaterialFrame: a Frame that keeps its elevation, theme and blur style, drawing no material.
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    public class MaterialFrame : Frame
    {
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create(nameof(Elevation), typeof(int), typeof(MaterialFrame), 0);

        public static readonly BindableProperty MaterialThemeProperty =
            BindableProperty.Create(nameof(MaterialTheme), typeof(Theme), typeof(MaterialFrame), Theme.Light);

        public static readonly BindableProperty MaterialBlurStyleProperty =
            BindableProperty.Create(nameof(MaterialBlurStyle), typeof(BlurStyle), typeof(MaterialFrame), BlurStyle.Light);

        public enum Theme
        {
            Light,
            Dark,
            Acrylic,
            AcrylicBlur
        }

        public enum BlurStyle
        {
            Light,
            ExtraLight,
            Dark
        }

        public int Elevation
        {
            get => (int)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }

        public Theme MaterialTheme
        {
            get => (Theme)GetValue(MaterialThemeProperty);
            set => SetValue(MaterialThemeProperty, value);
        }

        public BlurStyle MaterialBlurStyle
        {
            get => (BlurStyle)GetValue(MaterialBlurStyleProperty);
            set => SetValue(MaterialBlurStyleProperty, value);
        }
    }
}
