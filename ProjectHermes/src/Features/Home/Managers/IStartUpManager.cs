namespace ProjectHermes.Features.Home.Managers
{
    /// <summary>
    /// Drives database provisioning at start-up.
    /// </summary>
    public interface IStartUpManager
    {
        /// <summary>
        /// Initialises the database record provisioning service.
        /// This ensures each profile has a DailyGeneralEvent and a DailyChildEvent instance (for each child)
        /// for the current date.
        /// Finally, it will provision events up to 24 weeks into the future for all profiles.
        /// </summary>
        void InitialiseDatabase();

        /// <summary>
        /// Performs maintenance tasks.
        /// </summary>
        void PerformMaintenanceTasks();
    }
}
