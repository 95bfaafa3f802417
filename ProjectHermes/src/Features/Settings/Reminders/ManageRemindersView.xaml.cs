/*
 * Code-behind for a compiled XAML page based on BasePageView, which only loads its markup.
 */
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings.Reminders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageRemindersView : BasePageView
    {
        public ManageRemindersView()
        {
            // Builds the controls declared in the XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
