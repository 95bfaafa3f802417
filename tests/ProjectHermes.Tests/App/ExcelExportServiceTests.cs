/*
 * Checks the Excel export end to end. A child and one day of events go into a fresh AppDatabase,
 * the export stream is read back with ClosedXML, and each sheet's rows are compared by column
 * header. xUnit builds a new instance for each test, so every test gets its own database, and
 * Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Resources;
using ProjectHermes.Services.Export.Excel;
using Xunit;

namespace ProjectHermes.Tests.App
{
    [Collection(DeviceFolderCollection.Name)]
    public class ExcelExportServiceTests : IDisposable
    {
        private readonly AppDatabase _database = new AppDatabase();

        public void Dispose() => _database.Dispose();

        [Fact]
        public async Task Export_WritesOneRowPerActiveEventOnItsSheet()
        {
            var childRepository = new ChildRepository(_database.Factory);
            await childRepository.CreateOrUpdate(new Child(_database.Preferences.ActiveAccountId, "c1", "Ada", Gender.Female, new DateTime(2024, 1, 1), false));
            var day = RepositoryTests.Day("c1", new DateTime(2024, 3, 10), RepositoryTests.Diaper, RepositoryTests.Diaper, RepositoryTests.Bottle);
            // Deleting the second diaper leaves one active diaper, so the Diapers sheet must hold
            // exactly one row: the first diaper's.
            day.DeleteDiaper(day.Diapers[1].Id, "mum");

            using var stream = await new ExcelExportService(childRepository, _database.Preferences).ExportData(new[] { day }, new List<DailyGeneralEvent>());
            // The stream is rewound so that ClosedXML reads the workbook from its start.
            stream.Position = 0;
            using var workbook = new XLWorkbook(stream);

            var diaper = Assert.Single(Rows(workbook.Worksheet(MobileResources.Diapers)));
            Assert.Equal(("Ada", day.Diapers[0].Id, "wet"), (diaper[MobileResources.Child], diaper[MobileResources.ExportIdColumn], diaper[MobileResources.ExportNotesColumn]));
            var bottle = Assert.Single(Rows(workbook.Worksheet(MobileResources.Bottles)));
            Assert.Equal(day.Bottles[0].Id, bottle[MobileResources.ExportIdColumn]);
            Assert.Empty(Rows(workbook.Worksheet(MobileResources.Pumps)));
        }

        /// <summary>
        /// Maps each used row after the header row to a dictionary of header text to cell text,
        /// matched by position. Header i is read from column i + 1, so the headers are taken to
        /// start in column A with no blank between them. A repeated header name makes ToDictionary
        /// throw.
        /// </summary>
        private static List<Dictionary<string, string>> Rows(IXLWorksheet sheet)
        {
            var headers = sheet.Row(1).CellsUsed().Select(x => x.GetString()).ToList();
            return sheet.RowsUsed().Skip(1)
                        .Select(row => headers.Select((header, i) => (header, value: row.Cell(i + 1).GetString())).ToDictionary(x => x.header, x => x.value))
                        .ToList();
        }
    }
}
