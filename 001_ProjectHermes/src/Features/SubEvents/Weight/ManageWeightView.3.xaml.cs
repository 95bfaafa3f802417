using ProjectHermes.Features.Common;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Weight
{
    /// <summary>
    /// The page for managing weight events
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageWeightView : BasePageView
    {
        #region Methods

        /// <summary>
        /// The constructor for the weight page.
        /// </summary>
        public ManageWeightView()
        {
            InitializeComponent();

            // Passes the named header, details frame and save button to the shared base setup, so
            // these x:Name values must stay in the XAML.
            This.AssignCommonProperties(This, Page, HeaderFrame, DetailsFrame, SaveButton);
        }

        #endregion
    }
}
