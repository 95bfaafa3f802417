using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Stats.Percentiles.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProjectHermes.Features.Stats.Percentiles.Services
{
    /// <summary>
    /// Loads a child's growth data and compares it against reference percentile datasets for gender
    /// and category.
    /// </summary>
    public interface IPercentileService
    {
        Task<IEnumerable<PercentileModel>> LoadChildData(PercentileCategory category, string childId);
        string DeterminePercentileRange(Child child, PercentileCategory category, IList<PercentileModel> childData);
        /// <summary>
        /// The dataset is chosen by the child's gender and the category.
        /// </summary>
        IDictionary<string, IList<PercentileModel>> RetrieveDataset(Common.Representations.Enums.Gender childGender, PercentileCategory category);
    }
}
