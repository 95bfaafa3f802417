// Stand-in for Syncfusion SfAutoComplete (Syncfusion.SfAutoComplete.XForms): a plain Forms view,
// an entry whose Text is two-way by default (as the real control's), with a button under it for
// each DataSource item that starts with the typed text; tapping one takes it as the text.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete), propertyChanged: (b, o, n) => ((SfAutoComplete)b).ShowSuggestions());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfAutoComplete), Color.Default, propertyChanged: (b, o, n) => ((SfAutoComplete)b)._entry.TextColor = (Color)n);

        public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfAutoComplete), true, propertyChanged: (b, o, n) => ((SfAutoComplete)b)._entry.ClearButtonVisibility = (bool)n ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never);

        public static readonly BindableProperty DropDownTextColorProperty = BindableProperty.Create(nameof(DropDownTextColor), typeof(Color), typeof(SfAutoComplete), Color.Default, propertyChanged: (b, o, n) => ((SfAutoComplete)b).ShowSuggestions());

        public static readonly BindableProperty DropDownBackgroundColorProperty = BindableProperty.Create(nameof(DropDownBackgroundColor), typeof(Color), typeof(SfAutoComplete), Color.Default, propertyChanged: (b, o, n) => ((SfAutoComplete)b).ShowSuggestions());

        /// <summary>
        /// This and the next two are only stored: suggestions here are plain buttons with no border
        /// or rounded corners, where Syncfusion's control draws them in a bordered drop-down.
        /// </summary>
        public static readonly BindableProperty DropDownBorderColorProperty = BindableProperty.Create(nameof(DropDownBorderColor), typeof(Color), typeof(SfAutoComplete), Color.Default);

        public static readonly BindableProperty DropDownCornerRadiusProperty = BindableProperty.Create(nameof(DropDownCornerRadius), typeof(double), typeof(SfAutoComplete), 0d);

        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(SfAutoComplete), true);

        private readonly Entry _entry = new Entry { ClearButtonVisibility = ClearButtonVisibility.WhileEditing };
        /// <summary>
        /// Suggestions sit in the layout under the entry and push later views down, where
        /// Syncfusion's control opens them in a drop-down over the page.
        /// </summary>
        private readonly StackLayout _suggestions = new StackLayout { Spacing = 0 };

        public SfAutoComplete()
        {
            _entry.TextChanged += (sender, e) => Text = e.NewTextValue;
            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }

        public Color DropDownTextColor
        {
            get => (Color)GetValue(DropDownTextColorProperty);
            set => SetValue(DropDownTextColorProperty, value);
        }

        public Color DropDownBackgroundColor
        {
            get => (Color)GetValue(DropDownBackgroundColorProperty);
            set => SetValue(DropDownBackgroundColorProperty, value);
        }

        public Color DropDownBorderColor
        {
            get => (Color)GetValue(DropDownBorderColorProperty);
            set => SetValue(DropDownBorderColorProperty, value);
        }

        public double DropDownCornerRadius
        {
            get => (double)GetValue(DropDownCornerRadiusProperty);
            set => SetValue(DropDownCornerRadiusProperty, value);
        }

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SfAutoComplete)bindable;
            control._entry.Text = (string)newValue;
            control.ShowSuggestions();
        }

        /// <summary>
        /// Suggestions start with the text, ignoring case; none show for empty text or an item
        /// already typed in full.
        /// </summary>
        private void ShowSuggestions()
        {
            _suggestions.Children.Clear();
            var text = Text ?? string.Empty;
            if (text.Length == 0 || DataSource == null)
            {
                return;
            }

            foreach (var item in DataSource.Cast<object>().Select(x => x?.ToString()).Where(x => x != null && x != text && x.StartsWith(text, StringComparison.CurrentCultureIgnoreCase)))
            {
                var suggestion = new Button { Text = item, TextColor = DropDownTextColor, BackgroundColor = DropDownBackgroundColor };
                suggestion.Clicked += (sender, e) => Text = item;
                _suggestions.Children.Add(suggestion);
            }
        }
    }
}
