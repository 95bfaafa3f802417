using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

namespace ProjectHermes.Features.SubEvents.BreastFeed
{
    public partial class ManageBreastFeedView : BasePageView
    {
    }
}
