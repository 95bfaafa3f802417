/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Children
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListChildrenView : BasePageView
    {
        public ListChildrenView()
        {
            // Builds the elements declared in the XAML, so any named element is usable only after
            // this call.
            InitializeComponent();
        }
    }
}
