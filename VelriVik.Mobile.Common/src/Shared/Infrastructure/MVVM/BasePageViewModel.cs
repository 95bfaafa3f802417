/*
 * Page view model base that binds itself to a BasePageView. AttachViewEvents subscribes the page's
 * Appearing and Disappearing events through WeakEventHandler wrappers and routes the Android back
 * button to this view model. DetachViewEvents puts back a back handler that returns false. The
 * appear and disappear hooks do nothing by default, and the back hook by default asks the
 * navigation service to go back.
 */
using System;
using System.Threading.Tasks;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public abstract class BasePageViewModel : BaseViewModel
    {
        protected BasePageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        [DoNotNotify]
        public bool IsModal { get; private set; }

        public void AttachViewEvents(BasePageView page)
        {
            // A null page is ignored rather than throwing.
            if (page == null)
                return;

            page.Appearing += new WeakEventHandler<EventArgs>(ViewIsAppearing).Handler;
            page.Disappearing += new WeakEventHandler<EventArgs>(ViewIsDisappearing).Handler;

            // Assignment replaces any earlier callback, so only the view model attached most
            // recently handles back presses.
            page.AndroidBackButtonPressed = OnAndroidBackButtonPressed;
        }

        public void DetachViewEvents(BasePageView page)
        {
            if (page == null)
                return;

            page.Appearing -= ViewIsAppearing;
            page.Disappearing -= ViewIsDisappearing;

            page.AndroidBackButtonPressed = () => false;
        }

        public void SetIsModal(bool isModal)
        {
            IsModal = isModal;
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual bool OnAndroidBackButtonPressed()
        {
            // Returning true marks the press as handled, so the platform does not also pop the
            // page.
            NavigationService.NavigateBack(true);
            return true;
        }

        public virtual Task OnNavigatedTo()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnNavigatedBack()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnNavigatedBackTo(object result)
        {
            return Task.CompletedTask;
        }
    }
}
