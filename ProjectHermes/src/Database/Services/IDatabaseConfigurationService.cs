namespace ProjectHermes.Database.Services
{
    /// <summary>
    /// A service responsible for creating the database LiteDB instance.
    /// </summary>
    public interface IDatabaseConfigurationService
    {
        /// <summary>
        /// Initialises the database instance.
        /// </summary>
        void Initialise();
    }
}
