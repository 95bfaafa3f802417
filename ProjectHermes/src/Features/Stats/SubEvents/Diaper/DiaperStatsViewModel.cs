/*
 * Builds the diaper statistics screen's tooltip templates and computes its chart series and
 * summary figures. DiaperStatsView supplies tooltip templates for the wet and wet-and-dirty
 * series: each is a label with a fixed title, a separator and the hovered item's Amount, styled
 * from page or application resources. When the base class reports changed event data,
 * DiaperStatsViewModel splits EventData into four chart series by diaper state within StartDate to
 * EndDate. It also builds pie slices keyed by a localized state label and derives the per-day
 * average, the total and a singular or plural caption. Each setter notifies only on a real change.
 */
using System;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Globalization;
using Label = Xamarin.Forms.Label;

namespace ProjectHermes.Features.Stats.SubEvents.Diaper
{
    public partial class DiaperStatsView : BasePageView
    {
        public DataTemplate WetToolTipTemplate => CreateToolTipTemplate(MobileResources.DiaperWet);

        public DataTemplate WetAndDirtyToolTipTemplate => CreateToolTipTemplate(MobileResources.DiaperWetAndDirty);

        /// <summary>
        /// Each time the chart shows a tooltip, the template's factory builds a new label. The
        /// title text is fixed per template, while the last span takes Amount from the point bound
        /// to the tooltip.
        /// </summary>
        private DataTemplate CreateToolTipTemplate(string title)
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = FindStyle("ToolTipLabel")
                };

                var amountSpan = new Span();
                // OneTime reads Amount once, when the binding context is first applied, and does
                // not follow later changes.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

                label.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = title },
                        new Span { Text = " - " },
                        amountSpan
                    }
                };

                return label;
            });
        }

        /// <summary>
        /// Resources on this page win over application-wide ones. The method returns null when
        /// neither has the key, or when the value found is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var style))
            {
                return style as Style;
            }

            var applicationResources = Application.Current?.Resources;
            if (applicationResources != null && applicationResources.TryGetValue(key, out style))
            {
                return style as Style;
            }

            return null;
        }
    }

    /// <summary>
    /// The chart series and summary strings here are recomputed together in OnEventDataChanged.
    /// </summary>
    public class DiaperStatsViewModel : BaseStatsViewModel<DiaperEvent>
    {
        private IList<ChartEvent> _dirtyDiapers = new List<ChartEvent>();
        private IList<ChartEvent> _wetDiapers = new List<ChartEvent>();
        private IList<ChartEvent> _wetAndDirtyDiapers = new List<ChartEvent>();
        private IList<ChartEvent> _dryDiapers = new List<ChartEvent>();
        private IList<PieChartEvent> _pieChartEvents = new List<PieChartEvent>();
        private string _averageNumberChanges = "";
        private string _totalNumberOfChanges = "";
        private string _totalDiaperSubText = "";
        private int _selectedDonutIndex;

        public DiaperStatsViewModel(INavigationService navigationService,
                                    IUserDialogs userDialogs,
                                    IBlobSignatureApiService blobSignatureApiService,
                                    IDailyChildEventRepository dailyChildEventRepository,
                                    IChildRepository childRepository,
                                    IPreferencesService preferencesService,
                                    IMessagingCenter messagingCenter,
                                    IChartEventsFactory chartEventsFactory,
                                    IDailyGeneralEventRepository dailyGeneralEventRepository)
            : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository,
                childRepository, preferencesService, messagingCenter, chartEventsFactory)
        {

        }

        public IList<ChartEvent> DirtyDiapers
        {
            get => _dirtyDiapers;
            set
            {
                // object.Equals on lists compares references here, so a freshly built list always
                // raises a notification.
                if (Equals(DirtyDiapers, value)) return;

                _dirtyDiapers = value;
                RaisePropertyChanged(nameof(DirtyDiapers));
            }
        }

        public IList<ChartEvent> WetDiapers
        {
            get => _wetDiapers;
            set
            {
                if (Equals(WetDiapers, value)) return;

                _wetDiapers = value;
                RaisePropertyChanged(nameof(WetDiapers));
            }
        }

        public IList<ChartEvent> WetAndDirtyDiapers
        {
            get => _wetAndDirtyDiapers;
            set
            {
                if (Equals(WetAndDirtyDiapers, value)) return;

                _wetAndDirtyDiapers = value;
                RaisePropertyChanged(nameof(WetAndDirtyDiapers));
            }
        }

        public IList<ChartEvent> DryDiapers
        {
            get => _dryDiapers;
            set
            {
                if (Equals(DryDiapers, value)) return;

                _dryDiapers = value;
                RaisePropertyChanged(nameof(DryDiapers));
            }
        }

        public IList<PieChartEvent> PieChartEvents
        {
            get => _pieChartEvents;
            set
            {
                if (Equals(PieChartEvents, value)) return;

                _pieChartEvents = value;
                // The percentage text reads from PieChartEvents, so it must be refreshed whenever
                // the slices are replaced.
                RaisePropertyChanged(nameof(SelectedDonutIndexPercentage));
                RaisePropertyChanged(nameof(PieChartEvents));
            }
        }

        public string AverageNumberChanges
        {
            get => _averageNumberChanges;
            set
            {
                if (string.Equals(_averageNumberChanges, value, StringComparison.Ordinal)) return;

                _averageNumberChanges = value;
                RaisePropertyChanged(nameof(AverageNumberChanges));
            }
        }

        public string TotalNumberOfChanges
        {
            get => _totalNumberOfChanges;
            set
            {
                if (string.Equals(_totalNumberOfChanges, value, StringComparison.Ordinal)) return;

                _totalNumberOfChanges = value;
                RaisePropertyChanged(nameof(TotalNumberOfChanges));
            }
        }

        public string TotalDiaperSubText
        {
            get => _totalDiaperSubText;
            set
            {
                if (string.Equals(_totalDiaperSubText, value, StringComparison.Ordinal)) return;

                _totalDiaperSubText = value;
                RaisePropertyChanged(nameof(TotalDiaperSubText));
            }
        }

        public int SelectedDonutIndex
        {
            get => _selectedDonutIndex;
            set
            {
                if (_selectedDonutIndex == value) return;
                _selectedDonutIndex = value;

                // The percentage depends on the index too, so both names are raised.
                RaisePropertyChanged(nameof(SelectedDonutIndexPercentage));
                RaisePropertyChanged(nameof(SelectedDonutIndex));
            }
        }

        public string SelectedDonutIndexPercentage
        {
            get
            {
                // An index of -1, or any list size, including zero slices, that leaves the index
                // out of range, yields an empty string rather than throwing.
                if (SelectedDonutIndex < 0 || SelectedDonutIndex > PieChartEvents.Count - 1)
                {
                    return "";
                }

                // The format keeps up to two decimals and drops trailing zeros: 33.3333 becomes
                // "33.33%" and 50 becomes "50%".
                return $"{PieChartEvents[SelectedDonutIndex].Percent:0.##}%";
            }
        }

        protected override void OnEventDataChanged()
        {
            // The Dirty, Wet and Dry filters test exact equality, so an event with both the Dirty
            // and Wet flags set appears only in WetAndDirtyDiapers, not in the two single-state
            // series.
            DirtyDiapers = new List<ChartEvent>(ChartEventsFactory.Create(
                EventData, 
                x => x.DiaperState == DiaperState.Dirty,
                StartDate, EndDate));
                
            WetDiapers = new List<ChartEvent>(ChartEventsFactory.Create(
                EventData,
                x => x.DiaperState == DiaperState.Wet,
                StartDate, EndDate));
                
            WetAndDirtyDiapers = new List<ChartEvent>(ChartEventsFactory.Create(
                EventData,
                x => x.DiaperState.HasFlag(DiaperState.Dirty) && x.DiaperState.HasFlag(DiaperState.Wet),
                StartDate, EndDate));
                
            DryDiapers = new List<ChartEvent>(ChartEventsFactory.Create(
                EventData,
                x => x.DiaperState == DiaperState.Dry,
                StartDate, EndDate));

            // DetermineDiaperState supplies both the label compared with a slice's XData and the
            // label for each event. As a result, slices are grouped by that localized text, and
            // events of an unrecognized state share the empty label.
            PieChartEvents = PopulatePieChartEvents(
                (pieCharEvent, subEvent) => 
                    pieCharEvent.XData == DetermineDiaperState(subEvent),
                (diaperEvent) => DetermineDiaperState(diaperEvent));

            // Integer count over fractional days is floating division: 10 changes across 7 days
            // gives 1.428…, rounded to 1.4 and formatted with the user's decimal separator.
            AverageNumberChanges =
                Math.Round(EventData.Count / (EndDate - StartDate).TotalDays, 1).ToString(CultureInfo.CurrentCulture);
            TotalNumberOfChanges = EventData.Count.ToString();
            // Exactly one change uses the singular caption; zero or several use the plural.
            TotalDiaperSubText = EventData.Count == 1 ? MobileResources.Diaper : MobileResources.Diapers;
        }


        private static string DetermineDiaperState(DiaperEvent diaperEvent)
        {
            // The combined flags are checked first because the exact-match switch below would send
            // a Dirty and Wet value to its empty default.
            if (diaperEvent.DiaperState.HasFlag(DiaperState.Dirty) && diaperEvent.DiaperState.HasFlag(DiaperState.Wet))
            {
                return MobileResources.StatsDiaperWetAndDirty;
            }

            return diaperEvent.DiaperState switch
            {
                DiaperState.Dirty => MobileResources.StatsDiaperDirty,
                DiaperState.Wet => MobileResources.StatsDiaperWet,
                DiaperState.Dry => MobileResources.StatsDiaperDry,
                _ => ""
            };
        }
    }
}
