/*
 * Contract for percentile lookups: load a child's measurements for a category, name the percentile
 * band of the latest measurement, and fetch the reference table for a gender and category.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Features.Stats.Percentiles.Models;

namespace ProjectHermes.Features.Stats.Percentiles.Services
{
    public interface IPercentileService
    {
        Task<IEnumerable<PercentileModel>> LoadChildData(PercentileCategory category, string childId);
        string DeterminePercentileRange(Child child, PercentileCategory category, IList<PercentileModel> childData);
        IDictionary<string, IList<PercentileModel>> RetrieveDataset(Gender childGender, PercentileCategory category);
    }
}
