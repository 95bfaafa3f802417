/*
 * Loads growth percentile reference tables from embedded CSV resources into six dictionaries, one
 * per gender and category, and compares a child's measurements against them. Every reference value
 * is converted to the user's preferred weight or length unit. The constructor starts all six loads
 * together. LoadChildData turns the child's logged events into PercentileModel points keyed by age
 * in days. DeterminePercentileRange then matches the latest point against the chosen table. Both
 * the loader and DeterminePercentileRange lock the dictionary instance itself while touching it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.Percentiles.Models;
using ProjectHermes.Services.Platform;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.TaskMonitor;
using ProjectHermes.Infrastructure.ExtensionMethods;

namespace ProjectHermes.Features.Stats.Percentiles.Services
{
    public class PercentileService : IPercentileService
    {
        /// <summary>
        /// {0} is the category name and {1} the gender name, so Weight and Female give
        /// "ProjectHermes.Features.Stats.Percentiles.Data.Weight.Female.csv".
        /// </summary>
        private const string FileNameFormat = "ProjectHermes.Features.Stats.Percentiles.Data.{0}.{1}.csv";

        private readonly IPreferencesService _preferencesService;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IChildRepository _childRepository;

        /// <summary>
        /// Each table maps a row name from the CSV's first column to that row's points, one per
        /// value column.
        /// </summary>
        private readonly IDictionary<string, IList<PercentileModel>> _femaleWeight = new Dictionary<string, IList<PercentileModel>>();
        private readonly IDictionary<string, IList<PercentileModel>> _femaleHeight = new Dictionary<string, IList<PercentileModel>>();
        private readonly IDictionary<string, IList<PercentileModel>> _femaleHeadCircumference = new Dictionary<string, IList<PercentileModel>>();
        private readonly IDictionary<string, IList<PercentileModel>> _maleWeight = new Dictionary<string, IList<PercentileModel>>();
        private readonly IDictionary<string, IList<PercentileModel>> _maleHeight = new Dictionary<string, IList<PercentileModel>>();
        private readonly IDictionary<string, IList<PercentileModel>> _maleHeadCircumference = new Dictionary<string, IList<PercentileModel>>();

        public PercentileService(IPreferencesService preferencesService, IDailyChildEventRepository dailyChildEventRepository, IChildRepository childRepository)
        {
            _preferencesService = preferencesService;
            _dailyChildEventRepository = dailyChildEventRepository;
            _childRepository = childRepository;

            // The tables fill in the background, so a lookup made right after construction can
            // find an empty dictionary.
            TaskMonitor.Create(async () =>
            {
                // Each load fills a different dictionary, so the six concurrent tasks share no
                // table.
                var weightFemaleTask = LoadPercentileData(PercentileCategory.Weight, Gender.Female.ToString(), _femaleWeight);
                var heightFemaleTask = LoadPercentileData(PercentileCategory.Height, Gender.Female.ToString(), _femaleHeight);
                var headCircumferenceFemaleTask = LoadPercentileData(PercentileCategory.HeadCircumference, Gender.Female.ToString(), _femaleHeadCircumference);

                var weightMaleTask = LoadPercentileData(PercentileCategory.Weight, Gender.Male.ToString(), _maleWeight);
                var heightMaleTask = LoadPercentileData(PercentileCategory.Height, Gender.Male.ToString(), _maleHeight);
                var headCircumferenceMaleTask = LoadPercentileData(PercentileCategory.HeadCircumference, Gender.Male.ToString(), _maleHeadCircumference);

                await Task.WhenAll(heightFemaleTask, weightFemaleTask, headCircumferenceFemaleTask,
                    heightMaleTask, weightMaleTask, headCircumferenceMaleTask);
            });
        }

        /// <summary>
        /// Returns an empty list when no child matches the id. Otherwise it maps each stored event
        /// of the category to a point whose value is converted to the current preferred unit. The
        /// result is a deferred Select, so the unit preference is read when the caller enumerates
        /// it.
        /// </summary>
        public async Task<IEnumerable<PercentileModel>> LoadChildData(PercentileCategory category, string childId)
        {
            // The null-conditional covers Retrieve returning null; SingleOrDefault throws if more
            // than one child has the id.
            var child = (await _childRepository.Retrieve(x => x.ChildId == childId).ConfigureAwait(false))?.SingleOrDefault();
            if (child == null)
            {
                return new List<PercentileModel>();
            }
            switch (category)
            {
                case PercentileCategory.Weight:
                    // TotalDays is truncated here, so an event logged 10.7 days after birth
                    // becomes 10 days.
                    return (await _dailyChildEventRepository.RetrieveAllSubEvents<WeightEvent>(childId)
                        .ConfigureAwait(false)).Select(x => new PercentileModel(
                            (int)(x.LoggedDate - child.DateOfBirth).TotalDays,
                            x.Weight.ToPreferredWeight(_preferencesService.UnitOfMeasureWeight),
                            _preferencesService.UnitOfMeasureWeight.GetDescription()));
                case PercentileCategory.Height:
                    return (await _dailyChildEventRepository.RetrieveAllSubEvents<HeightEvent>(childId)
                        .ConfigureAwait(false)).Select(x => new PercentileModel(
                            (int)(x.LoggedDate - child.DateOfBirth).TotalDays,
                            x.Height.ToPreferredLength(_preferencesService.UnitOfMeasureLength),
                            _preferencesService.UnitOfMeasureLength.GetDescription()));
                case PercentileCategory.HeadCircumference:
                    return (await _dailyChildEventRepository.RetrieveAllSubEvents<HeadCircumferenceEvent>(childId)
                        .ConfigureAwait(false)).Select(x => new PercentileModel(
                            (int)(x.LoggedDate - child.DateOfBirth).TotalDays,
                            x.HeadCircumference.ToPreferredLength(_preferencesService.UnitOfMeasureLength),
                            _preferencesService.UnitOfMeasureLength.GetDescription()));
                default:
                    // An unlisted category throws instead of returning an empty list.
                    throw new Exception($"Unknown Percentile Category - {category}");
            }
        }

        /// <summary>
        /// Takes the point with the most days and walks the bands in key enumeration order. Each
        /// band is represented by its first reference point with the same Month. A band wins when
        /// its value is at least the child's and the previous band's value is at most the child's.
        /// Example with bands P3=5.0, P50=6.0, P97=7.0: a child at 5.5 fails P3, then matches P50
        /// because 6.0 &gt;= 5.5 and 5.0 &lt;= 5.5. A child at 4.0 matches P3 because the bound
        /// starts at 0. A child at 8.0 matches nothing and falls through to the last key.
        /// </summary>
        public string DeterminePercentileRange(ProjectHermes.Common.Representations.Child.Child child, PercentileCategory category,
            IList<PercentileModel> childData)
        {
            if (childData.IsNullOrEmpty() || child == null)
            {
                return "";
            }
            PercentileModel lastChildPercentileModel =
                childData.OrderByDescending(x => x.Days).FirstOrDefault();
            IDictionary<string, IList<PercentileModel>> dataSet = RetrieveDataset(child.Gender, category);
            // Starting at 0 lets the first band accept any non-negative value up to its own.
            double lastUpperBounds = 0;
            // Taking the loader's lock means the walk never sees a half-replaced table. Before
            // loading finishes, the keys are empty and the method returns empty text.
            lock (dataSet)
            {
                foreach (var key in dataSet.Keys)
                {
                    // If any band lacks a point for that month, such as a month past the table's
                    // last column, the whole result is empty text.
                    PercentileModel possibleLastDataSet = dataSet[key].FirstOrDefault(x => x.Month == lastChildPercentileModel?.Month);
                    if (possibleLastDataSet == null)
                    {
                        return "";
                    }
                    if (possibleLastDataSet.Value >= lastChildPercentileModel?.Value &&
                        lastUpperBounds <= lastChildPercentileModel?.Value)
                    {
                        return key;
                    }
                    lastUpperBounds = possibleLastDataSet.Value;
                }
                // A value above every band yields the last key, and an empty table yields empty
                // text.
                return dataSet.Keys.LastOrDefault() ?? "";
            }
        }

        /// <summary>
        /// Each CSV line is a row name followed by numbers. The value in column x (counting from 1)
        /// is placed at (x − 1) times the average month length in days, so the first number is the
        /// birth point.
        /// </summary>
        private async Task LoadPercentileData(PercentileCategory category, string gender, IDictionary<string, IList<PercentileModel>> data)
        {
            // Rows are read into a local table and then swapped in whole, so a repeated load
            // replaces the table instead of adding duplicate keys, which Add would reject.
            var loaded = new Dictionary<string, IList<PercentileModel>>();
            // GetManifestResourceStream returns null for an unknown resource name, and
            // StreamReader then throws, so a missing CSV faults the background load.
            Stream percentileResourceStream = typeof(PercentileService).GetTypeInfo().Assembly
                .GetManifestResourceStream(string.Format(FileNameFormat, category.ToString(), gender));
            using var reader = new StreamReader(percentileResourceStream);
            for (var line = await reader.ReadLineAsync().ConfigureAwait(false); line != null; line = await reader.ReadLineAsync().ConfigureAwait(false))
            {
                // Fields are split on commas only, so a value cannot contain a quoted comma.
                var csvValues = line.Split(",");
                var name = csvValues[0].Trim();
                var values = new List<PercentileModel>();
                for (var x = 1; x < csvValues.Length; x++)
                {
                    // Values parse with the invariant culture, so a dot is the decimal separator
                    // whatever the device locale. The unit comes from preferences at load time,
                    // and the table keeps that unit until it is loaded again. An unlisted category
                    // stores 0 with an empty unit.
                    var (value, unitOfMeasure) = category switch
                    {
                        PercentileCategory.Weight => (double.Parse(csvValues[x].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture).ToPreferredWeight(_preferencesService.UnitOfMeasureWeight), _preferencesService.UnitOfMeasureWeight.GetDescription()),
                        PercentileCategory.Height => (double.Parse(csvValues[x].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture).ToPreferredLength(_preferencesService.UnitOfMeasureLength), _preferencesService.UnitOfMeasureLength.GetDescription()),
                        PercentileCategory.HeadCircumference => (double.Parse(csvValues[x].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture).ToPreferredLength(_preferencesService.UnitOfMeasureLength), _preferencesService.UnitOfMeasureLength.GetDescription()),
                        _ => (0d, ""),
                    };
                    values.Add(new PercentileModel((x - 1) * Constants.General.AvgNumberOfDaysInMonth, value, unitOfMeasure));
                }
                // A row name repeated within one file makes Add throw, which abandons this load
                // before the shared table is touched.
                loaded.Add(name, values);
            }
            // This swap is the only write to the shared table, and it happens under the same lock
            // that readers take.
            lock (data)
            {
                data.Clear();
                foreach (var entry in loaded)
                {
                    data.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Returns the live shared dictionary rather than a copy, so a caller reading it outside
        /// DeterminePercentileRange does so without the loader's lock unless it takes the lock
        /// itself. A gender other than Female or Male, or an unlisted category, reaches the throw.
        /// </summary>
        public IDictionary<string, IList<PercentileModel>> RetrieveDataset(Gender childGender, PercentileCategory category)
        {
            if (childGender == Gender.Female)
            {
                switch (category)
                {
                    case PercentileCategory.Height:
                        return _femaleHeight;
                    case PercentileCategory.Weight:
                        return _femaleWeight;
                    case PercentileCategory.HeadCircumference:
                        return _femaleHeadCircumference;
                }
            }
            if (childGender == Gender.Male)
            {
                switch (category)
                {
                    case PercentileCategory.Height:
                        return _maleHeight;
                    case PercentileCategory.Weight:
                        return _maleWeight;
                    case PercentileCategory.HeadCircumference:
                        return _maleHeadCircumference;
                }
            }
            throw new ArgumentException($"Unknown Dataset To Use - {childGender} - {category}");
        }
    }
}
