using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.SubEvents.Weight
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ManageWeightView : BasePageView
  {
  }
}
