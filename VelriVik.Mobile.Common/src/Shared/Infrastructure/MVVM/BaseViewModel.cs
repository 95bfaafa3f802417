/*
 * View model base that holds the navigation service and a busy flag; IsBusy raises PropertyChanged
 * and then calls OnIsBusyChanged only when the value actually changes.
 */
namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public abstract class BaseViewModel : ObservableObject
    {
        protected BaseViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        [DoNotNotify]
        protected INavigationService NavigationService { get; }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Assigning the current value again raises nothing, so the hook does not fire for
                // repeated assignments.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                    OnIsBusyChanged();
                }
            }
        }

        protected virtual void OnIsBusyChanged()
        {
        }

        public virtual void Initialize(object data)
        {
        }
    }
}
