// Stand-in for Syncfusion SfMaskedEdit (Syncfusion.SfMaskedEdit.XForms): a plain Forms entry that
// fits what is typed to the mask (0 a digit, other mask characters as in .NET's
// MaskedTextProvider); Value holds the text with its prompt characters and literals, the real
// control's default.
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.MaskedEdit
{
    public class SfMaskedEdit : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfMaskedEdit)b).ShowValue());

        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(SfMaskedEdit), propertyChanged: (b, o, n) => ((SfMaskedEdit)b).ShowValue());

        public static readonly BindableProperty MaskTypeProperty = BindableProperty.Create(nameof(MaskType), typeof(MaskType), typeof(SfMaskedEdit), MaskType.Text);

        private bool _syncing;

        public SfMaskedEdit()
        {
            TextChanged += (sender, e) =>
            {
                if (!_syncing)
                {
                    Value = Fit(e.NewTextValue);
                }
            };
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public MaskType MaskType
        {
            get => (MaskType)GetValue(MaskTypeProperty);
            set => SetValue(MaskTypeProperty, value);
        }

        private void ShowValue()
        {
            _syncing = true;
            Text = Fit(Convert.ToString(Value));
            _syncing = false;
        }

        /// <summary>
        /// Text typed with its literals ("01:30:00") or without them ("013000") fills the mask
        /// alike; characters the mask can't take are left out.
        /// </summary>
        private string Fit(string text)
        {
            if (string.IsNullOrEmpty(Mask))
            {
                return text;
            }

            var provider = new MaskedTextProvider(Mask);
            if (!provider.Set(text ?? string.Empty))
            {
                provider.Clear();
                foreach (var character in text ?? string.Empty)
                {
                    provider.Add(character);
                }
            }

            return provider.ToString(true, true);
        }
    }

    public enum MaskType
    {
        Text
    }
}
