/*
 * Builds the temperature statistics screen: a partial page class supplies a chart tooltip
 * template, and a view model turns the base class's event data into chart points, a measurement
 * count and a maximum reading. When event data changes, OnEventDataChanged rebuilds the chart list
 * through the chart events factory and refreshes the two summary strings. Each setter raises
 * PropertyChanged only when the value actually differs. The header, fever-line and unit strings
 * are recomputed from the temperature unit preference every time they are read.
 */
using Humanizer;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Temperature
{
    public partial class TemperatureStatsView : BasePageView
    {
        /// <summary>
        /// Returns a DataTemplate so each chart point gets its own label, whose spans read: the
        /// reading resource text, " - ", the point's Amount, a line break, then the point's Date.
        /// </summary>
        private DataTemplate CreateToolTipTemplate()
        {
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();

                formattedText.Spans.Add(new Span { Text = MobileResources.StatsReading });
                formattedText.Spans.Add(new Span { Text = " - " });

                var amountSpan = new Span();
                // OneTime bindings take their value once from the point's binding context and do
                // not track later changes.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
                formattedText.Spans.Add(amountSpan);

                formattedText.Spans.Add(new Span { Text = Environment.NewLine });

                var dateSpan = new Span();
                // The format pattern gives the full day name, a two-digit day, the abbreviated
                // month, and a 12-hour time with its AM/PM designator.
                dateSpan.SetBinding(Span.TextProperty, new Binding("Date", BindingMode.OneTime, stringFormat: "{0:dddd, dd MMM, h:mm tt}"));
                formattedText.Spans.Add(dateSpan);

                return new Label
                {
                    Style = FindToolTipLabelStyle(),
                    FormattedText = formattedText
                };
            });
        }

        /// <summary>
        /// Checks the page's resources before the application's, so a page-level "ToolTipLabel"
        /// style shadows the app-wide one. Returns null when neither dictionary has the key or the
        /// stored value is not a Style, which leaves the label with its default look.
        /// </summary>
        private Style FindToolTipLabelStyle()
        {
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var pageStyle))
            {
                return pageStyle as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out var appStyle))
            {
                return appStyle as Style;
            }

            return null;
        }
    }

    public class TemperatureStatsViewModel : BaseStatsViewModel<TemperatureEvent>
    {
        public IList<ChartEvent> TotalTemperatureEvents
        {
            get
            {
                return _totalTemperatureEvents;
            }

            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning a new
                // list instance always notifies, even if its contents are identical.
                if (object.Equals(TotalTemperatureEvents, value))
                {
                    return;
                }

                _totalTemperatureEvents = value;

                RaisePropertyChanged(nameof(TotalTemperatureEvents));
            }
        }

        public string TotalNumberOfMeasurements
        {
            get
            {
                return _totalNumberOfMeasurements;
            }

            set
            {
                // Ordinal comparison, so only an exact character-for-character match skips the
                // notification.
                if (string.Equals(_totalNumberOfMeasurements, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalNumberOfMeasurements = value;

                RaisePropertyChanged(nameof(TotalNumberOfMeasurements));
            }
        }

        public string MaximumTemperature
        {
            get
            {
                return _maximumTemperature;
            }

            set
            {
                if (string.Equals(_maximumTemperature, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maximumTemperature = value;

                RaisePropertyChanged(nameof(MaximumTemperature));
            }
        }

        public string TemperatureChartHeader
        {
            get
            {
                // The humanized unit name is inserted into the localized header format.
                return string.Format(MobileResources.StatsTemperatureMeasurements, PreferencesService.UnitOfMeasureTemperature.Humanize());
            }
        }

        public string TemperatureLineYValue
        {
            get
            {
                // Chooses which fever threshold constant to show as the chart's reference line,
                // based on the unit preference. Current-culture formatting makes the decimal
                // separator match the device.
                if (PreferencesService.UnitOfMeasureTemperature == ProjectHermes.Common.Representations.Enums.UnitOfMeasureTemperature.Celsius)
                {
                    return Constants.Temperature.MetricFever.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    return Constants.Temperature.ImperialFever.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
            }
        }

        public string TemperaturePreferredFormat
        {
            get
            {
                return PreferencesService.UnitOfMeasureTemperature.Humanize();
            }
        }

        /// <summary>
        /// Starting from an empty list and empty strings means bindings show nothing until the
        /// first data change.
        /// </summary>
        private IList<ChartEvent> _totalTemperatureEvents = new List<ChartEvent>();
        private string _totalNumberOfMeasurements = "";
        private string _maximumTemperature = "";


        public TemperatureStatsViewModel(INavigationService navigationService,
            Acr.UserDialogs.IUserDialogs userDialogs,
            ProjectHermes.Rest.Services.IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IChildRepository childRepository,
            IPreferencesService preferencesService,
            IMessagingCenter messagingCenter,
            IChartEventsFactory chartEventsFactory,
            IDailyGeneralEventRepository dailyGeneralEventRepository) : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository, childRepository, preferencesService, messagingCenter, chartEventsFactory)
        {
        }

        protected override void OnEventDataChanged()
        {
            // Copying the factory output into a new List also gives the setter a fresh reference,
            // so the chart is always notified.
            TotalTemperatureEvents = new List<ChartEvent>(ChartEventsFactory.Create(EventData, StartDate, EndDate));

            TotalNumberOfMeasurements = EventData.Count.ToString();

            // Shows a dash when there are no events or the highest reading is not above zero.
            // Otherwise the maximum is rounded to one decimal, then converted to the preferred
            // unit at one decimal; for example, a maximum of 38.26 becomes 38.3 before conversion.
            MaximumTemperature = EventData == null
                || !EventData.Any()
                || !(EventData.Max(x => x.Temperature) > 0)
                ? "—"
                : Math.Round(EventData.Max(x => x.Temperature), 1)
                        .ToPreferredTemperature(
                            PreferencesService.UnitOfMeasureTemperature, 1)
                        .ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
