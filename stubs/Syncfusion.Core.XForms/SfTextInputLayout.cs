// Stand-in for Syncfusion SfTextInputLayout (Syncfusion.Core.XForms): a plain Forms view that
// shows the hint above its input view, and below it the error text while HasError is set, else
// the helper text.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), propertyChanged: OnInputViewChanged);

        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), propertyChanged: OnTextChanged);

        public static readonly BindableProperty HelperTextProperty = BindableProperty.Create(nameof(HelperText), typeof(string), typeof(SfTextInputLayout), propertyChanged: OnTextChanged);

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), propertyChanged: OnTextChanged);

        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: OnTextChanged);

        public static readonly BindableProperty CharMaxLengthProperty = BindableProperty.Create(nameof(CharMaxLength), typeof(int), typeof(SfTextInputLayout), int.MaxValue);

        /// <summary>
        /// The hint is a fixed label above the input here, where Syncfusion's layout shows it
        /// inside the empty input and floats it up on focus.
        /// </summary>
        private readonly Label _hint = new Label { IsVisible = false };
        private readonly Label _assistive = new Label { IsVisible = false };
        private readonly StackLayout _layout;

        public SfTextInputLayout()
        {
            _layout = new StackLayout { Spacing = 0, Children = { _hint, _assistive } };
            Content = _layout;
        }

        public View InputView
        {
            get => (View)GetValue(InputViewProperty);
            set => SetValue(InputViewProperty, value);
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public string HelperText
        {
            get => (string)GetValue(HelperTextProperty);
            set => SetValue(HelperTextProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public int CharMaxLength
        {
            get => (int)GetValue(CharMaxLengthProperty);
            set => SetValue(CharMaxLengthProperty, value);
        }

        private static void OnInputViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = ((SfTextInputLayout)bindable)._layout;
            if (oldValue is View old)
            {
                layout.Children.Remove(old);
            }

            if (newValue is View input)
            {
                layout.Children.Insert(1, input);
            }
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SfTextInputLayout)bindable;
            control._hint.Text = control.Hint;
            control._hint.IsVisible = !string.IsNullOrEmpty(control.Hint);
            control._assistive.Text = control.HasError ? control.ErrorText : control.HelperText;
            control._assistive.IsVisible = !string.IsNullOrEmpty(control._assistive.Text);
        }
    }
}
