// Stand-in for Sharpnado.Shadows: the markup extension that makes a list of one shade.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sharpnado.Shades
{
    public class SingleShadeExtension : IMarkupExtension<ReadOnlyCollection<Shade>>
    {
        public Point Offset { get; set; }

        public Color Color { get; set; }

        public double Opacity { get; set; }

        public double BlurRadius { get; set; }

        public ReadOnlyCollection<Shade> ProvideValue(IServiceProvider serviceProvider)
        {
            return new ReadOnlyCollection<Shade>(new[]
            {
                new Shade { Offset = Offset, Color = Color, Opacity = Opacity, BlurRadius = BlurRadius }
            });
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
