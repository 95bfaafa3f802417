/*
 * Drives a page that lists the active children of the selected account, along with a read
 * signature for the profile blob container. Loading starts when the view model is built and runs
 * again when a page opened from here returns true. The child query and the signature request run
 * at the same time, and the bound properties are then set on the main thread. Both commands open
 * the manage page: adding passes null, and viewing passes the tapped child paired with false.
 */
using MvvmHelpers;

using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;

using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;

namespace ProjectHermes.Features.Children
{
	public class ListChildrenViewModel : BasePageViewModel
    {
        #region Private Members

        private ObservableCollection<Child> _children = new ObservableCollection<Child>();

        /// <summary>
        /// Stays empty until the first load stores the signature returned for the profile
        /// container.
        /// </summary>
        private string _sasToken = "";

        /// <summary>
        /// Each load sets this back to true at the start, and sets it to false only when the loaded
        /// list is empty.
        /// </summary>
        private bool _showChildList = true;

        private readonly IBlobSignatureApiService _blobSignatureApiService;

        private readonly IChildRepository _childRepository;

        private readonly IPreferencesService _preferencesService;

        #endregion

        #region Bindable Proppperies

        public ObservableCollection<Child> Children
        {
            get => _children;
            set
            {
                // The collection type does not override Equals, so this is a reference check and
                // each new collection from a load raises the change.
                if (Equals(Children, value))
                    return;

                _children = value;

                RaisePropertyChanged(nameof(Children));
            }
        }

        public string SASToken
        {
            get => _sasToken;
            set
            {
                if (Equals(_sasToken, value))
                    return;

                _sasToken = value;

                RaisePropertyChanged(nameof(SASToken));
            }
        }

        public bool ShowChildList
        {
            get => _showChildList;
            set
            {
                if (_showChildList == value)
                    return;

                _showChildList = value;

                RaisePropertyChanged(nameof(ShowChildList));
            }
        }

        #endregion

        #region Commands

        public ICommand AddChildCommand => AwaitCommand.Create(() => NavigationService.NavigateTo<ManageChildViewModel>(null, true));

        public ICommand ViewChildCommand => AwaitCommand.Create<Child>(child => NavigationService.NavigateTo<ManageChildViewModel>(new Tuple<Child, bool>(child, false), true));

        #endregion

        #region Constructors

        public ListChildrenViewModel(INavigationService navigationService, IBlobSignatureApiService blobSignatureApiService, IChildRepository childRepository, IPreferencesService preferencesService) : base(navigationService)
        {
            _blobSignatureApiService = blobSignatureApiService;

            _childRepository = childRepository;

            _preferencesService = preferencesService;

            // Starts the first load without the constructor waiting for it to finish.
            TaskMonitor.Create(async () => await LoadChildren());
        }

        public override async Task OnNavigatedBackTo(object result)
        {
            // Only a true bool reloads, so null, false or a value of another type keeps the
            // current list.
            if (result is bool shouldReload && shouldReload)
                await LoadChildren();
        }

        #endregion

        #region Supporting Methods

        private async Task LoadChildren()
        {
            try
            {
                IsBusy = true;

                ShowChildList = true;

                var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);

                var accessTokenTask = _blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile);

                // If either task fails, this throws and the finally still clears IsBusy, while the
                // previous children and token stay bound. ConfigureAwait(false) lets the code
                // after it run off the UI thread, which is why the updates below are sent to the
                // main thread.
                await Task.WhenAll(new List<Task> { childrenTask, accessTokenTask }).ConfigureAwait(false);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SASToken = accessTokenTask.Result;
                    // Sorts by name in descending order, so Ava and Zed are shown as Zed, then
                    // Ava.
                    Children = new ObservableCollection<Child>(childrenTask.Result.ToList().OrderByDescending(x => x.Name));

                    ShowChildList = childrenTask.Result.Count > 0;
                });
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
            }
        }

        #endregion
    }
}
