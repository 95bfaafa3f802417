/*
 * Drives a growth-percentile chart page for one measurement category. Initialize takes the
 * category, loads the account's active children and the selected child's measurements side by
 * side, then builds chart data and the percentile text. The chart data pairs reference curves, cut
 * to the child's age window, with the child's own points. While the view is visible,
 * "SelectedChildChanged" messages rerun the selection, chart and percentile steps. Separately, the
 * constructor fetches a read signature for the photo blob container into SASToken.
 */
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.Percentiles.Models;
using ProjectHermes.Features.Stats.Percentiles.Services;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.Percentiles
{
    public class PercentileViewModel : BasePageViewModel
    {
        #region Fields

        /// <summary>
        /// Key for the child's own points in ChartData. It must differ from every reference dataset
        /// key, since both go into one dictionary through Add.
        /// </summary>
        private const string ChildChartDataKey = "Child";
        private readonly IChildRepository _childRepository;
        private readonly IPreferencesService _preferencesService;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IPercentileService _percentileService;

        private ObservableCollection<Child> _children = new ObservableCollection<Child>();
        private Child _selectedChild = new Child();
        private string _sasToken = "";
        private string _childPercentile = "";
        private string _chartTitle = "";
        private PercentileCategory _category;
        private IDictionary<string, List<PercentileModel>> _chartData = new Dictionary<string, List<PercentileModel>>();

        #endregion

        #region Public Properties

        public ObservableCollection<Child> Children
        {
            get => _children;
            set
            {
                // ObservableCollection does not override Equals, so only the same instance is
                // skipped; a new collection with equal items still notifies.
                if (Equals(Children, value))
                {
                    return;
                }

                _children = value;
                RaisePropertyChanged();
            }
        }

        public Child SelectedChild
        {
            get => _selectedChild;
            set
            {
                if (Equals(_selectedChild, value))
                {
                    return;
                }

                _selectedChild = value;
                // ChildPercentileMessage is built from the child's name, so it must be refreshed
                // whenever the child changes.
                RaisePropertyChanged(nameof(ChildPercentileMessage));
                RaisePropertyChanged();
            }
        }

        public string SASToken
        {
            get => _sasToken;
            set
            {
                if (string.Equals(_sasToken, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sasToken = value;
                RaisePropertyChanged();
            }
        }

        public string ChildPercentile
        {
            get => _childPercentile;
            set
            {
                if (string.Equals(_childPercentile, value, StringComparison.Ordinal))
                {
                    return;
                }

                _childPercentile = value;
                RaisePropertyChanged(nameof(ChildPercentileMessage));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Derived from SelectedChild and ChildPercentile. A null, empty or whitespace percentile
        /// gives the no-data text instead of a percentile.
        /// </summary>
        public string ChildPercentileMessage
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ChildPercentile))
                {
                    return string.Format(MobileResources.StatsFallsIntoPercentile, SelectedChild.Name, ChildPercentile);
                }
                else
                {
                    return string.Format(MobileResources.StatsNoDataLogged, SelectedChild.Name);
                }
            }
        }

        public string ChartTitle
        {
            get => _chartTitle;
            set
            {
                if (string.Equals(_chartTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _chartTitle = value;
                RaisePropertyChanged();
            }
        }

        [DoNotNotify]
        public PercentileCategory Category
        {
            get => _category;
            set
            {
                if (_category == value)
                {
                    return;
                }

                _category = value;
                RaisePropertyChanged();
            }
        }

        public IDictionary<string, List<PercentileModel>> ChartData
        {
            get => _chartData;
            set
            {
                // Reference comparison, as for Children: a new dictionary always replaces the old
                // one and notifies.
                if (Equals(ChartData, value))
                {
                    return;
                }

                _chartData = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public PercentileViewModel(INavigationService navigationService, IBlobSignatureApiService blobSignatureApiService,
            IChildRepository childRepository, IPreferencesService preferencesService, IMessagingCenter messagingCenter,
            IPercentileService percentileService) : base(navigationService)
        {
            _childRepository = childRepository;
            _preferencesService = preferencesService;
            _messagingCenter = messagingCenter;
            _percentileService = percentileService;

            // Runs in the background and is not tied to Initialize; SASToken is set whenever the
            // request completes.
            TaskMonitor.Create(async () =>
            {
                var sasToken = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Photos);
                SASToken = sasToken;
            });
        }

        public override void Initialize(object data)
        {
            // Only a PercentileCategory payload starts loading; any other data leaves the page
            // unloaded and untitled.
            if (data is PercentileCategory)
            {
                var category = (PercentileCategory)data;
                Category = category;
                TaskMonitor.Create(async () =>
                {
                    // Both tasks start before either is awaited, so they run at the same time; the
                    // measurements are for the stored child id.
                    var loadChildDataTask = _percentileService.LoadChildData(Category, _preferencesService.SelectedChildId);
                    var retrieveChildrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);

                    // ConfigureAwait(false) lets the rest run off the UI thread, which is why
                    // view-bound assignments below are marshalled.
                    await Task.WhenAll(loadChildDataTask, retrieveChildrenTask).ConfigureAwait(false);

                    // Falls back to the first active child when the stored id is not found, and is
                    // null when the account has none. Example: stored id 7, children 3 and 5,
                    // gives child 3.
                    var selectedChild = retrieveChildrenTask.Result.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? retrieveChildrenTask.Result.FirstOrDefault();
                    // A fallback child's own measurements replace those loaded for the stored id.
                    var childData = selectedChild == null || selectedChild.ChildId == _preferencesService.SelectedChildId
                        ? loadChildDataTask.Result
                        : await _percentileService.LoadChildData(Category, selectedChild.ChildId).ConfigureAwait(false);
                    // Children and SelectedChild are bound to the view, so they are assigned on
                    // the main thread; the chart data follows them there, since it reads the
                    // selected child's sex and age. The percentile below is computed right after
                    // this is queued, from the child found here.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The list is wrapped in a new collection, so the Children setter always
                        // notifies.
                        Children = new ObservableCollection<Child>(retrieveChildrenTask.Result);
                        SelectedChild = selectedChild;
                        UpdateChartData(childData.ToList());
                    });
                    ChildPercentile = _percentileService.DeterminePercentileRange(selectedChild, Category, childData.ToList());
                });

                // Set at once, before loading ends, so the title shows while data is still
                // loading.
                UpdateChartTitle();
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Paired with the unsubscribe on disappearing, so child changes are handled only while
            // this page is showing.
            _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", async (model) =>
            {
                await UpdateChildInformation();
            });
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            _messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
        }

        private void UpdateChartData(IList<PercentileModel> childData)
        {
            // Age in whole days from the local current time. Example: born 100.7 days ago gives
            // 100.
            var daysOld = Math.Floor((SystemTime.UtcNow.LocalDateTime - SelectedChild.DateOfBirth).TotalDays);
            // The window reaches one year past the later of the last measurement and the current
            // age. Example: last day 120 and age 100 give 485; with no measurements it is age plus
            // 365.
            var maxDayToShow = Math.Max(childData.IsNullOrEmpty() ? 0 : (childData.Max(x => x.Days)), daysOld) + 365;

            var dataSet = _percentileService.RetrieveDataset(SelectedChild.Gender, Category);
            var chartData = new Dictionary<string, List<PercentileModel>>();
            // The dataset object from the service is locked while its lists are read and copied.
            lock (dataSet)
            {
                foreach (var dataSetKey in dataSet.Keys)
                {
                    // Reference points past the window are dropped, so the curves stop a year
                    // beyond the child's data.
                    var currentDataSet = dataSet[dataSetKey].Where(currentDataSetModel => currentDataSetModel.Days <= maxDayToShow).ToList();
                    chartData.Add(dataSetKey, currentDataSet);
                }
            }
            chartData.Add(ChildChartDataKey, childData.ToList());

            // The chart is built off-thread but only assigned on the main thread; from Initialize
            // this queues a second hop.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ChartData = chartData;
            });
        }

        private async Task UpdateChildInformation()
        {
            // Uses the children already loaded by Initialize, with the same fallback to the first
            // child.
            SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId) ?? Children.FirstOrDefault();

            // Measurements are loaded for the stored id and copied to a list, so the chart and
            // percentile share one snapshot.
            var childData = (await _percentileService.LoadChildData(Category, _preferencesService.SelectedChildId).ConfigureAwait(false)).ToList();
            UpdateChartData(childData);

            // Runs after the chart assignment is queued, so the percentile can update before the
            // chart does.
            ChildPercentile = _percentileService.DeterminePercentileRange(SelectedChild, Category, childData);
        }

        private void UpdateChartTitle()
        {
            // Categories without a title here keep the current title.
            ChartTitle = Category switch
            {
                PercentileCategory.Weight => MobileResources.Weight,
                PercentileCategory.Height => MobileResources.Height,
                PercentileCategory.HeadCircumference => MobileResources.HeadCircumference,
                _ => ChartTitle
            };
        }
    }
}
