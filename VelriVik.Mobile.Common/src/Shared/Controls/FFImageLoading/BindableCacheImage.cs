/*
 * Image control with a bindable TintColor; each change of it becomes the image's FFImageLoading
 * transformation list, so bindings or styles can recolour a cached image. Transparent, the
 * default, means no tint.
 */
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;
using FFImageLoadingImage = FFImageLoading.Forms.CachedImage;

namespace VelriVik.Mobile.Common.Shared.Controls.FFImageLoading
{
    public class BindableCacheImage : FFImageLoadingImage
    {
        public static BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof(Color), typeof(BindableCacheImage), Color.Transparent, propertyChanged: UpdateTintColor);
        
        public Color TintColor
        {
            get => (Color) GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
        
        /// <summary>
        /// Runs only when the value actually differs. Transparent clears the list, and any other
        /// colour replaces the whole list with one solid tint, so transformations set elsewhere are
        /// dropped.
        /// </summary>
        private static void UpdateTintColor(BindableObject bindable, object oldColor, object newColor) 
        {
            var oldXamFormsColor = (Color) oldColor;
            var newXamFormsColor = (Color) newColor;

            if (!(oldXamFormsColor).Equals(newXamFormsColor))
            {
                var bindableCacheImage = (BindableCacheImage)bindable;
                bindableCacheImage.Transformations = newXamFormsColor.Equals(Color.Transparent)
                    ? new List<ITransformation>()
                    : new List<ITransformation>()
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
