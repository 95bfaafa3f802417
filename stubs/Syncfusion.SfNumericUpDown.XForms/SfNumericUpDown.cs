// Stand-in for Syncfusion SfNumericUpDown (Syncfusion.SfNumericUpDown.XForms): a plain Forms view,
// an entry with a down and an up button, whose Value (two-way by default, as the real control's)
// follows what is typed or stepped, kept within Minimum and Maximum and rounded to
// MaximumDecimalDigits.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public class SfNumericUpDown : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay, propertyChanged: OnDisplayChanged);

        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericUpDown), double.MinValue);

        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericUpDown), double.MaxValue);

        public static readonly BindableProperty MaximumDecimalDigitsProperty = BindableProperty.Create(nameof(MaximumDecimalDigits), typeof(int), typeof(SfNumericUpDown), 2, propertyChanged: OnDisplayChanged);

        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue), typeof(double), typeof(SfNumericUpDown), 1d);

        /// <summary>
        /// Unlike Syncfusion, where FormatString is a .NET numeric format such as "c" or "n2"
        /// applied to the value, this stub writes it as plain text after the number and strips it
        /// from typed text before parsing.
        /// </summary>
        public static readonly BindableProperty FormatStringProperty = BindableProperty.Create(nameof(FormatString), typeof(string), typeof(SfNumericUpDown), propertyChanged: OnDisplayChanged);

        public static readonly BindableProperty AllowNullProperty = BindableProperty.Create(nameof(AllowNull), typeof(bool), typeof(SfNumericUpDown), true);

        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(SfNumericUpDown), true, propertyChanged: (b, o, n) => ((SfNumericUpDown)b)._entry.IsReadOnly = !(bool)n);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfNumericUpDown), Color.Default, propertyChanged: (b, o, n) => ((SfNumericUpDown)b)._entry.TextColor = (Color)n);

        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(SfNumericUpDown), TextAlignment.Start, propertyChanged: (b, o, n) => ((SfNumericUpDown)b)._entry.HorizontalTextAlignment = (TextAlignment)n);

        public static readonly BindableProperty SpinButtonAlignmentProperty = BindableProperty.Create(nameof(SpinButtonAlignment), typeof(SpinButtonAlignment), typeof(SfNumericUpDown), SpinButtonAlignment.Right, propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ArrangeButtons());

        /// <summary>
        /// BorderColor is only stored: this stub draws no border, while Syncfusion's control draws
        /// its border in this colour.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfNumericUpDown), Color.Default);

        /// <summary>
        /// SelectAllOnFocus is only stored: nothing here selects the entry's text on focus, as
        /// Syncfusion's control does when this is true.
        /// </summary>
        public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create(nameof(SelectAllOnFocus), typeof(bool), typeof(SfNumericUpDown), false);

        private readonly Entry _entry = new Entry { Keyboard = Keyboard.Numeric };
        private readonly Button _down = new Button { Text = "−" };
        private readonly Button _up = new Button { Text = "+" };
        private readonly StackLayout _layout = new StackLayout { Orientation = StackOrientation.Horizontal };
        private UpDownButtonSettings _incrementButtonSettings;
        private UpDownButtonSettings _decrementButtonSettings;
        private bool _syncing;

        public SfNumericUpDown()
        {
            _entry.TextChanged += (sender, e) => OnTyped(e.NewTextValue);
            _entry.Unfocused += (sender, e) => ShowValue();
            _entry.Completed += (sender, e) => ShowValue();
            _down.Clicked += (sender, e) => Step(-StepValue);
            _up.Clicked += (sender, e) => Step(StepValue);
            ArrangeButtons();
            ShowValue();
            Content = _layout;
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public int MaximumDecimalDigits
        {
            get => (int)GetValue(MaximumDecimalDigitsProperty);
            set => SetValue(MaximumDecimalDigitsProperty, value);
        }

        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        /// <summary>
        /// The pages give a unit name here; it is shown after the number.
        /// </summary>
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        public bool AllowNull
        {
            get => (bool)GetValue(AllowNullProperty);
            set => SetValue(AllowNullProperty, value);
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public SpinButtonAlignment SpinButtonAlignment
        {
            get => (SpinButtonAlignment)GetValue(SpinButtonAlignmentProperty);
            set => SetValue(SpinButtonAlignmentProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool SelectAllOnFocus
        {
            get => (bool)GetValue(SelectAllOnFocusProperty);
            set => SetValue(SelectAllOnFocusProperty, value);
        }

        public UpDownButtonSettings IncrementButtonSettings
        {
            get => _incrementButtonSettings;
            set => _incrementButtonSettings = UseSettings(value, _up);
        }

        public UpDownButtonSettings DecrementButtonSettings
        {
            get => _decrementButtonSettings;
            set => _decrementButtonSettings = UseSettings(value, _down);
        }

        private static void OnDisplayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SfNumericUpDown)bindable;
            if (!control._syncing)
            {
                control.ShowValue();
            }
        }

        /// <summary>
        /// Typed text sets Value as it is typed; the entry is rewritten only when it loses focus
        /// or is completed. Text that is no number leaves Value as it was.
        /// </summary>
        private void OnTyped(string text)
        {
            if (_syncing)
            {
                return;
            }

            text = text?.Trim() ?? string.Empty;
            if (!string.IsNullOrEmpty(FormatString) && text.EndsWith(FormatString, StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - FormatString.Length).Trim();
            }

            _syncing = true;
            if (text.Length == 0)
            {
                if (AllowNull)
                {
                    Value = null;
                }
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var number))
            {
                SetNumber(number);
            }

            _syncing = false;
        }

        private void Step(double change)
        {
            SetNumber((Value == null ? 0 : Convert.ToDouble(Value, CultureInfo.CurrentCulture)) + change);
            ShowValue();
        }

        private void SetNumber(double number)
        {
            Value = Math.Round(Math.Min(Math.Max(number, Minimum), Maximum), Math.Clamp(MaximumDecimalDigits, 0, 15));
        }

        private void ShowValue()
        {
            _syncing = true;
            _entry.Text = Value == null
                ? string.Empty
                : $"{Convert.ToDouble(Value, CultureInfo.CurrentCulture).ToString("0." + new string('#', Math.Max(0, MaximumDecimalDigits)), CultureInfo.CurrentCulture)} {FormatString}".TrimEnd();
            _syncing = false;
        }

        private void ArrangeButtons()
        {
            _layout.Children.Clear();
            if (SpinButtonAlignment == SpinButtonAlignment.Both)
            {
                _layout.Children.Add(_down);
                _layout.Children.Add(_entry);
                _layout.Children.Add(_up);
            }
            else
            {
                _layout.Children.Add(_entry);
                _layout.Children.Add(_down);
                _layout.Children.Add(_up);
            }
        }

        private UpDownButtonSettings UseSettings(UpDownButtonSettings settings, Button button)
        {
            if (settings != null)
            {
                settings.Parent = this;
                button.SetBinding(Button.TextColorProperty, new Binding(nameof(UpDownButtonSettings.ButtonFontColor), source: settings));
            }

            return settings;
        }
    }

    public class UpDownButtonSettings : Element
    {
        public static readonly BindableProperty ButtonFontColorProperty = BindableProperty.Create(nameof(ButtonFontColor), typeof(Color), typeof(UpDownButtonSettings), Color.Default);

        public Color ButtonFontColor
        {
            get => (Color)GetValue(ButtonFontColorProperty);
            set => SetValue(ButtonFontColorProperty, value);
        }
    }

    /// <summary>
    /// Left is missing here, though Syncfusion's enum has it; in this stub every value but Both
    /// puts both buttons to the right of the entry.
    /// </summary>
    public enum SpinButtonAlignment
    {
        Right,
        Both
    }
}
