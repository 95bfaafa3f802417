using VelriVik.Database.LiteDB;
using ProjectHermes.Database.Entities.Notifications;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProjectHermes.Database
{
    /// <summary>
    /// Reminders are stored one record per child and looked up by child id.
    /// </summary>
    public interface IChildReminderRepository : IRepository<ChildReminder>
    {
        /// <summary>
        /// Deletes a Child's Reminder based on their unique id.
        /// </summary>
        /// <param name="childId">The unique id of the child.</param>
        public Task DeleteForChild(string childId);

        /// <summary>
        /// Retrieves a Child's Reminders based on their unique id.
        /// </summary>
        /// <param name="childId">The unique id of the child.</param>
        /// <returns>The <see cref="ChildReminder"/>.</returns>
        public Task<ChildReminder> RetrieveForChild(string childId);

        /// <summary>
        /// Retrieves a list of child reminders based on a list of child ids.
        /// </summary>
        /// <param name="childrenIds">A list of the childen ids.</param>
        /// <returns>The list of child reminders</returns>
        public Task<IList<ChildReminder>> RetrieveForChildren(IList<string> childrenIds);
    }
}
