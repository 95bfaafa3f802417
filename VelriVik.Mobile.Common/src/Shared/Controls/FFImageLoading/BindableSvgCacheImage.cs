/*
 * An FFImageLoading SVG image with a bindable TintColor: each change of colour replaces the whole
 * Transformations list with a single solid-colour TintTransformation built from the new colour.
 * Any transformations set earlier are dropped when the tint changes, and the default Transparent
 * installs no tint until another colour is set.
 */
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;
using FFImageLoadingSvgImage = FFImageLoading.Svg.Forms.SvgCachedImage;

namespace VelriVik.Mobile.Common.Shared.Controls.FFImageLoading
{
    /// <summary>
    /// The SVG counterpart of BindableCacheImage, with the same bindable tint.
    /// </summary>
    public class BindableSvgCacheImage : FFImageLoadingSvgImage
    {
        public static BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof(Color), typeof(BindableSvgCacheImage), Color.Transparent, propertyChanged: UpdateTintColor);

        public Color TintColor
        {
            get => (Color) GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        private static void UpdateTintColor(BindableObject bindable, object oldColor, object newColor)
        {
            var newXamFormsColor = (Color) newColor;

            // Channels run 0 to 1 and are scaled to 0 to 255 with truncation: red (1, 0, 0, 1)
            // gives 255, 0, 0, 255, and a channel of 0.5 gives 127.
            if (!((Color) oldColor).Equals(newXamFormsColor))
            {
                ((BindableSvgCacheImage)bindable).Transformations = new List<ITransformation>()
                {
                    new TintTransformation(
                        (int)(newXamFormsColor.R * 255),
                        (int)(newXamFormsColor.G * 255),
                        (int)(newXamFormsColor.B * 255),
                        (int)(newXamFormsColor.A * 255)) { EnableSolidColor = true}
                };
            }
        }
    }
}
