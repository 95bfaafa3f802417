/*
 * Runs the percentile feature against a real LiteDB file in a temporary folder. It stores a boy
 * weighed once at a year old, then checks the service's reference datasets, the child's age in
 * months and the band chosen. It then checks the PercentileViewModel's chart title, and that the
 * view model falls back to an active child when the stored selection names none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Stats.Percentiles;
using ProjectHermes.Features.Stats.Percentiles.Models;
using ProjectHermes.Features.Stats.Percentiles.Services;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Database.LiteDB;
using Xamarin.Forms;
using Xunit;

namespace ProjectHermes.Tests.Stats
{
    [Collection(DeviceFolderCollection.Name)]
    public class PercentileServiceTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly LiteDbFactory _factory;

        public PercentileServiceTests()
        {
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _folder);
            _factory = new LiteDbFactory(Path.Combine(_folder, "Hermes.db"));
        }

        public void Dispose()
        {
            // The factory is disposed first, so nothing still holds the database file when the
            // folder is deleted.
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A boy of 9.3 kg at a year lies between the WHO 25th (9.0 kg) and 50th (9.6 kg)
        /// percentiles, in either unit.
        /// </summary>
        [Theory]
        [InlineData(UnitOfMeasureWeight.Kilogram)]
        [InlineData(UnitOfMeasureWeight.PoundAndOunce)]
        public async Task Weight_FallsInTheBandOfItsAgeAndSex(UnitOfMeasureWeight unit)
        {
            // The same 9.3 weight is expected to land in the same band under both units.
            var preferences = new PreferencesService(MessagingCenter.Instance) { UnitOfMeasureWeight = unit };
            // Sets up the database before any repository uses the factory.
            new DatabaseConfigurationService(_factory, preferences).Initialise();
            var weighed = new DateTimeOffset(DateTime.Today.AddHours(12));
            // Born 365 days before the weighing, so the child's data point is at month 12, as
            // asserted below.
            var child = new Child("account", "child", "Tom", Gender.Male, weighed.Date.AddDays(-365), false);
            await new ChildRepository(_factory).Create(child);
            var day = new DailyChildEvent("child", weighed.Date, "Ann");
            day.AddWeight(new WeightEvent(9.3, weighed, "", new List<string>(), "Ann"));
            await new DailyChildEventRepository(_factory).CreateOrUpdate(day);
            var service = new PercentileService(preferences, new DailyChildEventRepository(_factory), new ChildRepository(_factory));

            var childData = (await service.LoadChildData(PercentileCategory.Weight, "child")).ToList();

            // The male weight dataset has eight percentile keys, in this order.
            Assert.Equal(new[] { "3", "10", "25", "50", "75", "85", "95", "99" }, service.RetrieveDataset(Gender.Male, PercentileCategory.Weight).Keys);
            Assert.Equal(61, service.RetrieveDataset(Gender.Female, PercentileCategory.HeadCircumference)["50"].Count);
            Assert.Equal(12, Assert.Single(childData).Month);
            // 9.3 kg lies between the 25th (9.0) and 50th (9.6) values, and the band is named
            // "50", its upper percentile.
            Assert.Equal("50", service.DeterminePercentileRange(child, PercentileCategory.Weight, childData));

            var headCircumference = new PercentileViewModel(null, new FakeBlobSignatureApiService(), new ChildRepository(_factory), preferences, MessagingCenter.Instance, service);
            headCircumference.Initialize(PercentileCategory.HeadCircumference);
            // Initialize sets the chart title from the category.
            Assert.Equal(MobileResources.HeadCircumference, headCircumference.ChartTitle);

            // A stored child id that no active child has falls back to the first child, with that child's own weights.
            preferences.ActiveAccountId = "account";
            preferences.SelectedChildId = "gone";
            var weight = new PercentileViewModel(null, new FakeBlobSignatureApiService(), new ChildRepository(_factory), preferences, MessagingCenter.Instance, service);
            weight.Initialize(PercentileCategory.Weight);
            // The view model fills ChildPercentile after Initialize returns, so the test polls up
            // to 200 times at 25 ms each, about 5 seconds.
            for (var i = 0; i < 200 && weight.ChildPercentile != "50"; i++)
            {
                await Task.Delay(25);
            }

            // Checks both the fallback child and the band computed from that child's weight.
            Assert.Equal(("child", "50"), (weight.SelectedChild?.ChildId, weight.ChildPercentile));
        }
    }
}
