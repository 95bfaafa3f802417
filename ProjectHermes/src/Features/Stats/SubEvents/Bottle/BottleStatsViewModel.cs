/*
 * Turns the bottle events for a date range into bindable chart series and summary text for a
 * statistics screen. The base view model supplies EventData, StartDate, EndDate, the chart factory
 * and the user's preferences. OnEventDataChanged, overriding a base class hook, rebuilds all four
 * chart series and all five text values in one pass. Each setter raises PropertyChanged only when
 * the new value differs from the stored one. Volumes are converted to the user's preferred unit
 * before they are shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using Humanizer;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Bottle
{
	public class BottleStatsViewModel : BaseStatsViewModel<BottleEvent>
	{
		#region Fields

		/// <summary>
		/// Series start as empty lists, so bindings see no points rather than null before the first
		/// calculation.
		/// </summary>
		IList<ChartEvent> formulaBottlesDrunk = new List<ChartEvent>();
		IList<ChartEvent> breastMilkBottlesDrunk = new List<ChartEvent>();
		IList<ChartEvent> bothMilkTypesBottlesDrunk = new List<ChartEvent>();
		IList<ChartEvent> volumesDrunk = new List<ChartEvent>();
		/// <summary>
		/// Summary text starts at "0", and the sub text starts empty, until OnEventDataChanged
		/// fills them.
		/// </summary>
		string totalBottles = "0";
		string averageBottles = "0";
		string averageAmountDrunk = "0";
		string averageDurationBetweenBottles = "0";
		string totalBottlesSubText = "";

		#endregion

		#region Constructors

		public BottleStatsViewModel(
			INavigationService navigationService,
			IUserDialogs userDialogs, 
			IBlobSignatureApiService blobSignatureApiService,
			IDailyChildEventRepository dailyChildEventRepository,
			IChildRepository childRepository,
			IPreferencesService preferencesService,
			IMessagingCenter messagingCenter,
			IChartEventsFactory chartEventsFactory,
			IDailyGeneralEventRepository dailyGeneralEventRepository
			)
			: base(
				navigationService,
				  userDialogs, 
				  blobSignatureApiService, 
				  dailyChildEventRepository, 
				  dailyGeneralEventRepository,
				  childRepository, 
				  preferencesService, 
				  messagingCenter,
				  chartEventsFactory
				 )
		{

		}

		#endregion

		#region Properties

		public IList<ChartEvent> FormulaBottlesDrunk
		{
			get => formulaBottlesDrunk;
			set
			{
				// For List<ChartEvent> this is a reference comparison, because List does not
				// override Equals. OnEventDataChanged always assigns a new list, so each
				// recalculation raises the notification.
				if (Equals(FormulaBottlesDrunk, value))
				{
					return;
				}

				formulaBottlesDrunk = value;
				RaisePropertyChanged(nameof(FormulaBottlesDrunk));
			}
		}

		public IList<ChartEvent> BreastMilkBottlesDrunk
		{
			get => breastMilkBottlesDrunk;
			set
			{
				if (Equals(BreastMilkBottlesDrunk, value))
				{
					return;
				}

				breastMilkBottlesDrunk = value;
				RaisePropertyChanged(nameof(BreastMilkBottlesDrunk));
			}
		}

		public IList<ChartEvent> BothMilkTypesBottlesDrunk
		{
			get => bothMilkTypesBottlesDrunk;
			set
			{
				if (Equals(BothMilkTypesBottlesDrunk, value))
				{
					return;
				}

				bothMilkTypesBottlesDrunk = value;
				RaisePropertyChanged(nameof(BothMilkTypesBottlesDrunk));
			}
		}

		public IList<ChartEvent> VolumesDrunk
		{
			get => volumesDrunk;
			set
			{
				if (Equals(VolumesDrunk, value))
				{
					return;
				}

				volumesDrunk = value;
				RaisePropertyChanged(nameof(VolumesDrunk));
			}
		}

		public string TotalNumberBottles
		{
			get => totalBottles;
			set
			{
				// An ordinal comparison means a recalculation that yields identical text raises no
				// change notification.
				if (string.Equals(totalBottles, value, StringComparison.Ordinal))
				{
					return;
				}

				totalBottles = value;
				RaisePropertyChanged(nameof(TotalNumberBottles));
			}
		}

		public string AverageNumberBottles
		{
			get => averageBottles;
			set
			{
				if (string.Equals(averageBottles, value, StringComparison.Ordinal))
				{
					return;
				}

				averageBottles = value;
				RaisePropertyChanged(nameof(AverageNumberBottles));
			}
		}

		public string AverageAmountDrunk
		{
			get => averageAmountDrunk;
			set
			{
				if (string.Equals(averageAmountDrunk, value, StringComparison.Ordinal))
				{
					return;
				}

				averageAmountDrunk = value;
				RaisePropertyChanged(nameof(AverageAmountDrunk));
			}
		}

		public string AverageDurationBetweenBottles
		{
			get => averageDurationBetweenBottles;
			set
			{
				if (string.Equals(averageDurationBetweenBottles, value, StringComparison.Ordinal))
				{
					return;
				}

				averageDurationBetweenBottles = value;
				RaisePropertyChanged(nameof(AverageDurationBetweenBottles));
			}
		}

		public string TotalBottlesSubText
		{
			get => totalBottlesSubText;
			set
			{
				if (string.Equals(totalBottlesSubText, value, StringComparison.Ordinal))
				{
					return;
				}

				totalBottlesSubText = value;
				RaisePropertyChanged(nameof(TotalBottlesSubText));
			}
		}

		/// <summary>
		/// This value is recomputed on every read from the current unit preference and raises no
		/// notification of its own.
		/// </summary>
		public string PreferredVolumePerDay => 
			string.Format(Resources.MobileResources.StatsBottleVolumePerDay, 
							PreferencesService.UnitOfMeasureVolume.Humanize());

		public string VolumeDrunkChartHeader =>
			string.Format(Resources.MobileResources.StatsBottlesTotalDrunkWithMeasurement,
							PreferencesService.UnitOfMeasureVolume.Humanize());
		#endregion

		#region Methods
		protected override void OnEventDataChanged()
		{
			// Each series passes the factory a filter, an aggregate over the events matched to
			// each chart point, and the range. Here it counts the formula bottles.
			FormulaBottlesDrunk = new List<ChartEvent>(
									ChartEventsFactory.Create(
										EventData,
										x => x.MilkType == MilkType.Formula,
										events => events.Count(),
										StartDate,
										EndDate));

			BreastMilkBottlesDrunk
				= new List<ChartEvent>(
									ChartEventsFactory.Create(
										EventData,
										x => x.MilkType == MilkType.BreastMilk,
										events => events.Count(),
										StartDate,
										EndDate));

			BothMilkTypesBottlesDrunk
				= new List<ChartEvent>(
									ChartEventsFactory.Create(
										EventData,
										x => x.MilkType == MilkType.Both,
										events => events.Count(),
										StartDate,
										EndDate));

			// The filter x => true takes every bottle whatever its milk type. The summed
			// AmountDrunk is then converted to the preferred unit.
			VolumesDrunk
				= new List<ChartEvent>(
									ChartEventsFactory.Create(
										EventData,
										x => true,
										events => events.Sum(x => x.AmountDrunk).ToPreferredVolume(PreferencesService.UnitOfMeasureVolume, 2),
										StartDate,
										EndDate));

			// The base helper is given the LoggedDate key and a difference function between two
			// events' LoggedDate values, from which it derives the average gap.
			AverageDurationBetweenBottles = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x, y) => x.LoggedDate - y.LoggedDate);

			// Bottles per day over the range, rounded to one decimal and formatted for the current
			// culture. For example, 14 bottles over 7 days gives 2. If the range has zero length,
			// the double division does not throw: it gives Infinity, or NaN when there are no
			// events.
			AverageNumberBottles = Math.Round(EventData.Count / (EndDate - StartDate).TotalDays, 1).ToString(CultureInfo.CurrentCulture);

			// The total volume is divided by the days in the range, converted to the preferred
			// unit and rounded to one decimal.
			AverageAmountDrunk = Math.Round((EventData.Sum(x => x.AmountDrunk) / (EndDate - StartDate).TotalDays)
											.ToPreferredVolume(PreferencesService.UnitOfMeasureVolume, 2), 1).ToString(CultureInfo.CurrentCulture);

			TotalNumberBottles = EventData.Count.ToString();

			// Only a count of exactly one uses the singular label, so zero bottles reads as
			// plural.
			TotalBottlesSubText = EventData.Count == 1 ? Resources.MobileResources.Bottle : Resources.MobileResources.Bottles;
		}
		#endregion
	}
}
