/*
 * Exposes the close command as a bindable property so a modal page can bind it from XAML, while
 * the constructor loads the view's compiled markup.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common
{
    /// <summary>
    /// The close icon of a modal page; a tap runs CloseCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalCloseButton : ContentView
    {
        /// <summary>
        /// Created without a default value, so CloseCommand stays null until a binding or a setter
        /// supplies one.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(ModalCloseButton));

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public ModalCloseButton()
        {
            InitializeComponent();
        }
    }
}
