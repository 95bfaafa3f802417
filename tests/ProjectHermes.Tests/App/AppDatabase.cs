/*
 * Gives each test its own temporary device folder and database. The constructor points
 * HERMES_DEVICE_DIR at the folder, opens the factory on the app's database file there and runs the
 * app's own initialisation, and Dispose undoes both.
 */
using System;
using System.IO;
using ProjectHermes.Database.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Database.LiteDB;
using Xamarin.Forms;

namespace ProjectHermes.Tests.App
{
    /// <summary>
    /// A temporary device folder and Hermes.db, set up by the app's own DatabaseConfigurationService.
    /// </summary>
    public sealed class AppDatabase : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public AppDatabase()
        {
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _folder);
            Factory = new LiteDbFactory(Path.Combine(_folder, Constants.Files.DatabaseFileName));
            Preferences = new PreferencesService(MessagingCenter.Instance);
            new DatabaseConfigurationService(Factory, Preferences).Initialise();
        }

        public LiteDbFactory Factory { get; }

        public PreferencesService Preferences { get; }

        public void Dispose()
        {
            // The factory is disposed before the folder holding its database file is deleted.
            Factory.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
