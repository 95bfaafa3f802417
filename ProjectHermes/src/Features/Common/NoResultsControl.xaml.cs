/*
 * Supplies a reusable empty-state view whose button command, button text, details text, image
 * path, image height, frame style and margin are bindable properties with defaults. Each CLR
 * property only wraps GetValue and SetValue on its static BindableProperty, so values set from
 * code, bindings or styles share one store, and the constructor loads the control's XAML layout.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProjectHermes.Resources;

namespace ProjectHermes.Features.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class NoResultsControl: ContentView
    {
        /// <summary>
        /// No default is given, so the command is null until a page sets or binds one.
        /// </summary>
        public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create("ButtonCommand", typeof(ICommand), typeof(NoResultsControl));

        /// <summary>
        /// Defaults for the text properties are read from MobileResources once, when these static
        /// fields initialize, so they reflect the culture current at that moment.
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create("ButtonText", typeof(string), typeof(NoResultsControl), MobileResources.AddChild);

        public static readonly BindableProperty DetailsTextProperty = BindableProperty.Create("DetailsText", typeof(string), typeof(NoResultsControl), MobileResources.NoChildrenListed);

        public static readonly BindableProperty ImagePathProperty = BindableProperty.Create("ImagePath", typeof(string), typeof(NoResultsControl), "resource://ProjectHermes.Resources.SVG.Image.Pram.svg");

        /// <summary>
        /// The default is written as 110.0 because BindableProperty.Create checks the default
        /// against typeof(double), and an int literal would be rejected.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create("ImageHeight", typeof(double), typeof(NoResultsControl), 110.0);

        /// <summary>
        /// Application.Current and its AcrylicMaterialFrame resource must exist before the class is
        /// first used, since this lookup runs during static initialization.
        /// </summary>
        public static readonly BindableProperty MaterialFrameStyleProperty = BindableProperty.Create("MaterialFrameStyle", typeof(Style), typeof(NoResultsControl), (Style)Application.Current.Resources["AcrylicMaterialFrame"]);

        public static readonly BindableProperty ControlMarginProperty = BindableProperty.Create("ControlMargin", typeof(Thickness), typeof(NoResultsControl));
        
        public Thickness ControlMargin
        {
            get { return (Thickness)GetValue(ControlMarginProperty); }
            set { SetValue(ControlMarginProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public string DetailsText
        {
            get { return (string)GetValue(DetailsTextProperty); }
            set { SetValue(DetailsTextProperty, value); }
        }

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public Style MaterialFrameStyle
        {
            get { return (Style)GetValue(MaterialFrameStyleProperty); }
            set { SetValue(MaterialFrameStyleProperty, value); }
        }

        public NoResultsControl()
        {
            InitializeComponent();
        }
    }
}
