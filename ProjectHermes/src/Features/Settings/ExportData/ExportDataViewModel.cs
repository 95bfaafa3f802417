/*
 * Drives the settings screen that exports logged events to an .xlsx file. On construction it loads
 * the active profile and the account's active children in the background, and puts an all-children
 * entry first in the picker when there are several children. The export command checks premium
 * access and sends non-premium users to the purchase screen. Otherwise it gathers the selected
 * children's events and the account's general events concurrently, has the export service build a
 * workbook stream, writes it under the database folder, and offers to share or open the file.
 * Returning to this page reloads the children.
 */
using Acr.UserDialogs;
using VelriVik.Common.ExtensionMethods;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Resources;
using ProjectHermes.Services.Export;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Services.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Settings.ExportData
{
    public class ExportDataViewModel : BasePageViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IDailyGeneralEventRepository _generalEventRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly ProjectHermes.Services.Platform.IPreferencesService _preferencesService;
        private readonly ProjectHermes.Services.Export.IExportService _excelExportService;
        private readonly ProjectHermes.Database.IChildRepository _childRepository;
        private readonly IFileService _fileService;

        /// <summary>
        /// Index into Children. It starts at -1, and LoadChildren sets it to 0 once the list is
        /// filled, so the first entry is selected: the all-children item when present, otherwise
        /// the only child.
        /// </summary>
        public int SelectedChildIndex
        {
            get => _selectedChildIndex;
            set
            {
                if (_selectedChildIndex == value)
                {
                    return;
                }

                _selectedChildIndex = value;
                this.RaisePropertyChanged(nameof(SelectedChildIndex));
            }
        }

        public IList<Child> Children
        {
            get => _children;
            set
            {
                // Equals on two lists compares references, so any newly built list replaces the
                // old one and raises the change.
                if (Equals(Children, value))
                {
                    return;
                }

                _children = value;
                this.RaisePropertyChanged(nameof(Children));
            }
        }

        public bool HasChildren
        {
            get => _hasChildren;
            set
            {
                if (_hasChildren == value)
                {
                    return;
                }

                _hasChildren = value;
                this.RaisePropertyChanged(nameof(HasChildren));
            }
        }

        /// <summary>
        /// Built anew on each get. Its can-execute check reads IsBusy, which ExportExcelData holds
        /// true for the whole export.
        /// </summary>
        [DoNotNotify]
        public ICommand ExportExcelDataCommand => AwaitCommand.Create(ExportExcelData, o => !IsBusy);

        [DoNotNotify]
        public ICommand AddChildCommand => AwaitCommand.Create(() => NavigationService.NavigateTo<ManageChildViewModel>());

        /// <summary>
        /// Placeholder entry named by the all-children resource. RetrieveDataToExport recognises it
        /// by that name and expands it to every real child, leaving the placeholder itself out by
        /// reference.
        /// </summary>
        private readonly Child _allChild = new Child("", "",
                                                     MobileResources.AllChildren,
                                                     ProjectHermes.Common.Representations.Enums.Gender.Female,
                                                     SystemTime.UtcNow.Date, false);

        private Profile _profile = new Profile();

        private int _selectedChildIndex = -1;
        private IList<Child> _children = new List<Child>();
        private bool _hasChildren;

        public ExportDataViewModel(INavigationService navigationService,
                                   IUserDialogs userDialogs,
                                   IDailyGeneralEventRepository generalEventRepository,
                                   IDailyChildEventRepository dailyChildEventRepository,
                                   ProjectHermes.Services.Platform.IPreferencesService preferencesService,
                                   ProjectHermes.Services.Export.IExportService excelExportService,
                                   IProfileRepository profileRepository,
                                   IChildRepository childRepository,
                                   IFileService fileService) : base(navigationService)
        {
            _userDialogs = userDialogs;
            _generalEventRepository = generalEventRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _preferencesService = preferencesService;
            _excelExportService = excelExportService;
            _childRepository = childRepository;
            _fileService = fileService;

            // Both loads start in the background. Until the profile arrives, an export reads the
            // default Profile already assigned to _profile.
            TaskMonitor.Create(
            async () =>
            {
                _profile = await profileRepository.RetrieveActiveProfile();
            });

            TaskMonitor.Create(async () => { await LoadChildren(); });
        }

        private async Task LoadChildren()
        {
            var activeChildren = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            // IsNullOrEmpty also covers a null result. With no children, Children and
            // SelectedChildIndex keep their previous values.
            HasChildren = !activeChildren.IsNullOrEmpty();

            if (!HasChildren)
            {
                return;
            }

            var tempItems = new List<Child>();

            // Example: three active children give the all entry followed by the three sorted by
            // name, while one child gives just that child, so index 0 is valid either way.
            if (activeChildren.Count > 1)
            {
                tempItems.Add(_allChild);
            }

            tempItems.AddRange(activeChildren.OrderBy(x => x.Name));
            Children = tempItems;

            // The 20 ms pause separates the Children change notification from the index change
            // that follows it.
            await Task.Delay(20);
            SelectedChildIndex = 0;
        }

        private async Task ExportExcelData()
        {
            string fullFilePath;
            try
            {
                IsBusy = true;

                // A non-premium user is taken to the purchase screen instead, and no file is
                // written.
                if (!_profile.HasPremiumAccess)
                {
                    await NavigationService.NavigateToModal<PurchaseViewModel>();
                    IsBusy = false;
                    return;
                }

                _userDialogs.ShowLoading(MobileResources.Exporting);
                // The file name carries a local time stamp down to the second, and File.Create in
                // SaveFileExport overwrites any file with the same name.
                fullFilePath = Path.Combine(_fileService.DatabasePath, $"NuBornTracker_Export_{SystemTime.UtcNow.LocalDateTime:ddMMMyyyy_hhmmss}.xlsx");

                // After ConfigureAwait(false) the rest may run off the UI thread, which is why
                // hiding the loader and showing the result dialog are moved back onto the main
                // thread below.
                var (dailyChildEvents, dailyGeneralEvents) = await RetrieveDataToExport().ConfigureAwait(false);

                await SaveFileExport(dailyChildEvents, dailyGeneralEvents, fullFilePath).ConfigureAwait(false);

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    _userDialogs.HideLoading();
                    await ProcessFileExport(fullFilePath);
                });

                Log.Logger.Information("Settings - Export Data - Excel Exported");
            }
            catch (Exception e)
            {
                // Any failure while retrieving, building or writing lands here, so the loader is
                // hidden and an error alert replaces the share prompt.
                Log.Logger.Error(e, "Export Excel Data - {Message}", e.Message);

                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(MobileResources.ExportErrorDetails,
                                              MobileResources.ExportErrorHeader,
                                              MobileResources.Okay);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task<(IList<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent> dailyChildEvents,
            IList<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent> generalEvents)> RetrieveDataToExport()
        {
            var dailyChildEvents = new List<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent>();

            // Picking the all-children entry exports every child in Children except the
            // placeholder; otherwise only the picked child is exported. If no children were
            // loaded, SelectedChildIndex is still -1, the indexer throws, and the caller reports
            // it as an export error.
            var selectedChildren = Children[SelectedChildIndex].Name == MobileResources.AllChildren
                ? Children.Where(x => x != _allChild).ToList()
                : new List<Child> { Children[SelectedChildIndex] };

            var activeAccountId = _preferencesService.ActiveAccountId;
            // The earliest general-event date is the start for general events; child events are
            // queried from the earliest possible date so none logged before it are left out.
            var startDate = await _generalEventRepository.GetMinimumLoggedDate(activeAccountId).ConfigureAwait(false);

            // The general-event query and one query per child all start before any is awaited, so
            // they run concurrently, and both kinds end at today's local date.
            var generalEventsTask = _generalEventRepository.RetrieveGeneralEvents(activeAccountId, startDate, SystemTime.UtcNow.LocalDateTime.Date);
            var childEventsTasks = selectedChildren.Select(currentChild => _dailyChildEventRepository.RetrieveDailyEvents(DateTime.MinValue,
                SystemTime.UtcNow.LocalDateTime.Date, currentChild.ChildId)).ToList();

            await Task.WhenAll(childEventsTasks).ConfigureAwait(false);

            // Every task has finished after WhenAll, so Result does not block. Events are appended
            // child by child in the picker's name order.
            foreach (var childEventsTask in childEventsTasks)
            {
                dailyChildEvents.AddRange(childEventsTask.Result);
            }

            var generalEvents = await generalEventsTask.ConfigureAwait(false);
            return (dailyChildEvents, generalEvents);
        }

        private async Task ProcessFileExport(string fullFilePath)
        {
            // In ConfirmAsync the third text is the OK button, so true (Share) opens the share
            // sheet, while false (View) hands the file to the platform's viewer.
            var result = await _userDialogs.ConfirmAsync(MobileResources.ExportSuccessfulDetails,
                MobileResources.ExportSuccessfulHeader,
                MobileResources.ExportShare,
                MobileResources.ExportView);

            if (result)
            {
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = MobileResources.ExportShareFile,
                    File = new ShareFile(fullFilePath)
                });
            }
            else
            {
                await Launcher.OpenAsync(new OpenFileRequest(title: MobileResources.ExportTitle,
                    new ReadOnlyFile(fullFilePath)));
            }
        }

        private async Task SaveFileExport(IList<ProjectHermes.Common.Representations.DailyChildEvent.DailyChildEvent> dailyChildEvents, IList<ProjectHermes.Common.Representations.DailyGeneralEvent.DailyGeneralEvent> dailyGeneralEvents, string fullFilePath)
        {
            var streamExport = await _excelExportService.ExportData(dailyChildEvents, dailyGeneralEvents)
                .ConfigureAwait(false);

            await using var fileStream = File.Create(fullFilePath);
            // The export stream is rewound first because its position may sit at the end after
            // being written, and CopyToAsync copies only from the current position onward.
            streamExport.Seek(0, SeekOrigin.Begin);
            await streamExport.CopyToAsync(fileStream).ConfigureAwait(false);
            streamExport.Close();
            fileStream.Close();
        }

        /// <summary>
        /// Reloads on return, for example after adding a child through AddChildCommand. When
        /// children exist, this also resets the selection to the first entry.
        /// </summary>
        public override async Task OnNavigatedBackTo(object result)
        {
            await LoadChildren();
        }
    }
}
