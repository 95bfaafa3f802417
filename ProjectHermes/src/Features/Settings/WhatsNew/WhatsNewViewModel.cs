/*
 * View model for a page that logs that it was viewed when constructed, takes an optional bool
 * through Initialize, and on navigation sends a "PlayAnimation" message when that bool was true;
 * the close command navigates back.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Serilog;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Features.Settings.WhatsNew
{
  public class WhatsNewViewModel : BasePageViewModel
  {
    private readonly IMessagingCenter _messagingCenter;

    [DoNotNotify] public ICommand CloseCommand =>
      AwaitCommand.Create(() => NavigationService.NavigateBack());

    private bool _showAnimation;

    public bool ShowAnimation
    {
      get => _showAnimation;
      set
      {
        // Skipping equal values avoids raising PropertyChanged when nothing changed.
        if (_showAnimation == value)
        {
          return;
        }

        _showAnimation = value;
        RaisePropertyChanged(nameof(ShowAnimation));
      }
    }

    public WhatsNewViewModel(INavigationService navigationService, IMessagingCenter messagingCenter)
      : base(navigationService)
    {
      _messagingCenter = messagingCenter;

      Log.Logger.Information("Settings - Viewed What's New");
    }

    public override void Initialize(object data)
    {
      // Null or non-bool data leaves ShowAnimation at its default of false.
      if (data is bool showAnimation)
      {
        ShowAnimation = showAnimation;
      }
    }

    public override Task OnNavigatedTo()
    {
      // This reads the value Initialize set, so it has effect only if Initialize ran before this.
      if (ShowAnimation)
      {
        _messagingCenter.Send(this, "PlayAnimation");
      }

      return Task.CompletedTask;
    }
  }
}
