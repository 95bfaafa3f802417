using ProjectHermes.Common.Representations.Profile;
using System.Threading.Tasks;
using VelriVik.Database.LiteDB;

namespace ProjectHermes.Database
{
    /// <summary>
    /// Exactly one profile is treated as active at a time.
    /// </summary>
    public interface IProfileRepository : IRepository<Profile>
    {
        /// <summary>
        /// Retrieves the database's active profile.
        /// </summary>
        /// <returns>The active profile.</returns>
        Task<Profile> RetrieveActiveProfile();
    }
}
