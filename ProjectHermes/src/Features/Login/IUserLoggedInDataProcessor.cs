using System.Threading.Tasks;
using ProjectHermes.Common.Representations.Profile;

namespace ProjectHermes.Features.Login
{
    /// <summary>
    /// Runs when the user logs into a different account.
    /// </summary>
    public interface IUserLoggedInDataProcessor
    {
        /// <summary>
        /// Updates the database when the user logs into a different account.
        /// </summary>
        /// <param name="newProfile">The new profile.</param>
        /// <param name="originalAccountId">The original account id.</param>
        Task UpdateData(Profile newProfile, string originalAccountId);
    }
}
