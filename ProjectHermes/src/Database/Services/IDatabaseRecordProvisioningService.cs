using System.Threading.Tasks;

namespace ProjectHermes.Database.Services
{
    /// <summary>
    /// This is used to ensure events are created for a potential future date.
    /// </summary>
    public interface IDatabaseRecordProvisioningService
    {
        /// <summary>
        /// Creates the DailyGeneralEvent for the current date and the next 24weeks.
        /// </summary>
        Task CreateFutureDailyGeneralEvents();

        /// <summary>
        /// Creates the DailyChildEvent for each child for the current date and the next 24weeks.
        /// </summary>
        Task CreateFutureDailyChildEvents();

        /// <summary>
        /// Creates the reminders for each child.
        /// </summary>
        Task CreateChildReminders();

        /// <summary>
        /// Creates all the DailyGeneralEvent for each date between the first logged events date and 24weeks after today.
        /// This is used to assist with analysis based on average events per day and events per date.
        /// </summary>
        Task CreateAllDailyGeneralEvents();

        /// <summary>
        /// Creates all the DailyChildEvent for each date between the first logged events date and 24weeks after today.
        /// This is used to assist with analysis based on average events per day and events per date.
        /// </summary>
        Task CreateAllDailyChildEvents();
    }
}
