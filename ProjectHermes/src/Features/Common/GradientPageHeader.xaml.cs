/*
 * Provides a reusable header view whose icon, subtitle, subtitle hint and event type are exposed
 * as bindable properties, so pages can set or data-bind them from XAML. Each CLR property only
 * forwards to its BindableProperty store, so the layout sees changes through bindings.
 */
using Humanizer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradientPageHeader : ContentView
    {
        /// <summary>
        /// Registered with an empty-string default, so an unset Icon reads as "" rather than null.
        /// </summary>
        public static readonly BindableProperty IconProperty =
        BindableProperty.Create(nameof(Icon), typeof(string), typeof(GradientPageHeader), "");

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly BindableProperty SubtitleTextProperty =
        BindableProperty.Create(nameof(SubtitleText), typeof(string), typeof(GradientPageHeader), "");

        public string SubtitleText
        {
            get => (string)GetValue(SubtitleTextProperty);
            set => SetValue(SubtitleTextProperty, value);
        }

        public static readonly BindableProperty SubtitleHintTextProperty =
        BindableProperty.Create(nameof(SubtitleHintText), typeof(string), typeof(GradientPageHeader), "");

        public string SubtitleHintText
        {
            get => (string)GetValue(SubtitleHintTextProperty);
            set => SetValue(SubtitleHintTextProperty, value);
        }

        /// <summary>
        /// Holds a System.Type instead of text; its default is null until a page assigns one.
        /// </summary>
        public static readonly BindableProperty EventTypeProperty =
        BindableProperty.Create(nameof(EventType), typeof(Type), typeof(GradientPageHeader), default(Type));

        public Type EventType
        {
            get => (Type)GetValue(EventTypeProperty);
            set => SetValue(EventTypeProperty, value);
        }

        /// <summary>
        /// InitializeComponent builds the view's XAML content, which is compiled at build time.
        /// </summary>
        public GradientPageHeader()
        {
            InitializeComponent();
        }
    }
}
