/*
 * Label shown as an underlined link whose tap opens its Url in the browser through
 * Xamarin.Essentials; its HyperlinkColor property is copied into TextColor whenever it changes.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Controls.Labels
{ 
    public class HyperlinkLabel : Label
    {
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create("Url", typeof(string), typeof(HyperlinkSpan), null);
        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        /// <summary>
        /// Each change of HyperlinkColor overwrites TextColor, so a TextColor set directly lasts
        /// only until the next change.
        /// </summary>
        public static readonly BindableProperty HyperlinkColorProperty =
            BindableProperty.Create("HyperlinkColor", typeof(Color), typeof(HyperlinkLabel), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HyperlinkLabel)bindable).TextColor = (Color)newValue);

        public Color HyperlinkColor
        {
            get => (Color) GetValue(HyperlinkColorProperty);
            set => SetValue(HyperlinkColorProperty, value);
        }

        public HyperlinkLabel()
        {
            // Add default underline decoration
            TextDecorations = TextDecorations.Underline;
            
            // Add default hyperlink color
            TextColor = HyperlinkColor;

            // Url is read at tap time, not here, so a Url bound after construction is still the
            // one opened.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Browser.OpenAsync(Url))
            });
        }
    }
}    
