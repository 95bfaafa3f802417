/*
 * Code-behind for a compiled XAML page whose constructor loads its markup.
 */
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings.Language
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagesView
    {
        public LanguagesView()
        {
            // Builds the elements declared in XAML, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
