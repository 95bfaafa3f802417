using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView
    {
    }
}
