// Stand-in for MagicGradients: a view that keeps its gradient source (painting none) and may hold content.
using Xamarin.Forms;

namespace MagicGradients
{
    public class GradientView : ContentView
    {
        public static readonly BindableProperty GradientSourceProperty =
            BindableProperty.Create(nameof(GradientSource), typeof(IGradientSource), typeof(GradientView));

        public IGradientSource GradientSource
        {
            get => (IGradientSource)GetValue(GradientSourceProperty);
            set => SetValue(GradientSourceProperty, value);
        }
    }
}
