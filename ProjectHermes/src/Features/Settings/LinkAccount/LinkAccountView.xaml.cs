/*
 * Code-behind for a compiled XAML Xamarin.Forms view; its constructor just builds the markup.
 */
using Sharpnado.MaterialFrame;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings.LinkAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkAccountView
    {
        public LinkAccountView()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
