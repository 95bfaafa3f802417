/*
 * Makes a text span act as a hyperlink: it starts underlined, takes its text colour from
 * HyperlinkColor whenever that property changes, and on tap opens the current Url in the platform
 * browser through Xamarin.Essentials.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Controls.Labels
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create("Url", typeof(string), typeof(HyperlinkSpan), null);

        public string Url
        {
            get => (string) GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        /// <summary>
        /// Registered with HyperlinkLabel as the declaring type even though it backs
        /// HyperlinkSpan.HyperlinkColor.
        /// </summary>
        public static readonly BindableProperty HyperlinkColorProperty =
            BindableProperty.Create("HyperlinkColor", typeof(Color), typeof(HyperlinkLabel), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // The callback copies the colour into TextColor only when the changed object
                    // is a HyperlinkSpan; for any other bindable the new value is stored but
                    // nothing else changes.
                    if (bindable is HyperlinkSpan span)
                        span.TextColor = (Color) newValue;
                });

        public Color HyperlinkColor
        {
            get => (Color) GetValue(HyperlinkColorProperty);
            set => SetValue(HyperlinkColorProperty, value);
        }
        
        public HyperlinkSpan()
        {
            // Add default underline decoration
            TextDecorations = TextDecorations.Underline;
            
            // Add default hyperlink color
            TextColor = HyperlinkColor;

            // Url is read when the tap runs, not when the recognizer is added, so values bound to
            // Url later still take effect.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Browser.OpenAsync(Url))
            });
        }
    }
}
