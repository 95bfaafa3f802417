// Stand-in for Syncfusion SfCheckBox (Syncfusion.Buttons.XForms): a plain Forms view, a check box
// beside its text, whose IsChecked is two-way by default, as the real control's.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfCheckBox)b)._box.IsChecked = (bool?)n == true);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), propertyChanged: (b, o, n) => ((SfCheckBox)b)._text.Text = (string)n);

        /// <summary>
        /// Only stored: the box is drawn square here whatever the value, unlike Syncfusion's
        /// SfCheckBox, which rounds the box's corners by it.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);

        private readonly CheckBox _box = new CheckBox();
        private readonly Label _text = new Label { VerticalTextAlignment = TextAlignment.Center };

        public SfCheckBox()
        {
            _box.CheckedChanged += (sender, e) => IsChecked = e.Value;
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _box, _text } };
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
