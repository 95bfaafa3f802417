using ProjectHermes.Common.Representations.Child;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVik.Database.LiteDB;

namespace ProjectHermes.Database
{
    /// <summary>
    /// Repository for child records, with queries keyed by account or by child id.
    /// </summary>
    public interface IChildRepository : IRepository<Child>
    {
        /// <summary>
        /// Retrieves all active children (those born after the cut of date) based on their account id from the database.
        /// </summary>
        /// <param name="accountId">The unique account id.</param>
        /// <returns>A list of <see cref="Child"/>.</returns>
        Task<IList<Child>> RetrieveActiveChildrenForAccount(string accountId);

        /// <summary>
        /// Retrieves all children based on their account id from the database.
        /// </summary>
        /// <param name="accountId">The unique account id.</param>
        /// <returns>A list of <see cref="Child"/>.</returns>
        Task<IList<Child>> RetrieveAllChildrenForAccount(string accountId);

        /// <summary>
        /// Retrieves a child based on their unique id.
        /// </summary>
        /// <param name="childId">The unique id for the child.</param>
        /// <returns>The <see cref="Child"/>.</returns>
        Task<Child> RetrieveChild(string childId);
    }
}
