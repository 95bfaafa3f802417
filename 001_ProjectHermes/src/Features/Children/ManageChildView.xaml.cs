using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.Children
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageChildView : BasePageView
    {
        /// <summary>
        /// Page for managing a child's details; layout compiled from XAML at build time.
        /// </summary>
        public ManageChildView()
        {
            // Builds the controls declared in the XAML; named elements are null before this runs.
            InitializeComponent();
        }
    }
}
