// Stand-in for Syncfusion SfPopupLayout (Syncfusion.SfPopupLayout.XForms): a plain Forms view that,
// while IsOpen (two-way by default, as the real control's) is set, shows its PopupView holding
// the content made from the popup's ContentTemplate; setting IsOpen false dismisses it.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPopupLayout)b).ShowPopup());

        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), propertyChanged: (b, o, n) => ((SfPopupLayout)b).ShowPopup());

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public PopupView PopupView
        {
            get => (PopupView)GetValue(PopupViewProperty);
            set => SetValue(PopupViewProperty, value);
        }

        /// <summary>
        /// The template's content is made the first time the popup opens and kept after that.
        /// </summary>
        private void ShowPopup()
        {
            if (IsOpen && PopupView != null)
            {
                if (PopupView.Content == null)
                {
                    var content = PopupView.ContentTemplate?.CreateContent();
                    PopupView.Content = content as View ?? (content as ViewCell)?.View;
                }

                // In this stub the popup replaces the layout's own content while it is open, and
                // closing it leaves the layout empty; Syncfusion shows the popup over the layout's
                // content instead.
                Content = PopupView;
            }
            else
            {
                Content = null;
            }
        }
    }

    public class PopupView : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView));

        public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(PopupView), propertyChanged: OnPopupStyleChanged);

        /// <summary>
        /// AnimationMode, ShowHeader and ShowFooter are only stored in this stub, so the popup
        /// appears without animation, header or footer; Syncfusion animates its popup and can show
        /// a header and footer.
        /// </summary>
        public static readonly BindableProperty AnimationModeProperty = BindableProperty.Create(nameof(AnimationMode), typeof(AnimationMode), typeof(PopupView), AnimationMode.Zoom);

        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(PopupView), true);

        public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(PopupView), true);

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public PopupStyle PopupStyle
        {
            get => (PopupStyle)GetValue(PopupStyleProperty);
            set => SetValue(PopupStyleProperty, value);
        }

        public AnimationMode AnimationMode
        {
            get => (AnimationMode)GetValue(AnimationModeProperty);
            set => SetValue(AnimationModeProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public bool ShowFooter
        {
            get => (bool)GetValue(ShowFooterProperty);
            set => SetValue(ShowFooterProperty, value);
        }

        private static void OnPopupStyleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is Element style)
            {
                style.Parent = (Element)bindable;
            }
        }
    }

    public class PopupStyle : Element
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PopupStyle), Color.Default);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness { get; set; }

        public double CornerRadius { get; set; }
    }

    public enum AnimationMode
    {
        Zoom,
        SlideOnTop
    }
}
