/*
 * Builds a spreadsheet in memory from daily child and general event records, with one worksheet
 * per kind of sub-event, and returns it as a stream. ExportData drives everything: it loads the
 * account's active children, creates the workbook and a shared bold style, then calls
 * PopulateChildSubEvents or PopulateGeneralSubEvents once per event kind. Each of those creates a
 * named sheet, writes a header row through PopulateWorksheetHeader and then writes one row per
 * active sub-event through PopulateWorkSheetValue, starting at row 2. The bold style field is set
 * by CreateWorkbookStyles and must exist before any header is written.
 */
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;

using VelriVik.Common.ExtensionMethods;
using System.Collections.Generic;

using Syncfusion.XlsIO;

using System.Linq;
using System.IO;
using System;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyGeneralEvent;

namespace ProjectHermes.Services.Export.Excel
{
    public class ExcelExportService : IExportService
    {
        private readonly IChildRepository _childRepository;
        private readonly IPreferencesService _preferencesService;

        /// <summary>
        /// Created from the workbook's own style collection, so it is replaced on every export and
        /// is only valid for the workbook currently being built.
        /// </summary>
        private IStyle _boldStyle;

        public ExcelExportService(IChildRepository childRepository,
            IPreferencesService preferencesService)
        {
            _childRepository = childRepository;
            _preferencesService = preferencesService;
        }

        public async Task<Stream> ExportData(IList<DailyChildEvent> dailyChildEvents, IList<DailyGeneralEvent> dailyGeneralEvents)
        {
            // Used only to turn ChildId into a display name; events for a child not in this list
            // still export, but with a blank name cell.
            var activeChildren = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);

            using (var excelEngine = new ExcelEngine())
            {
                var application = excelEngine.Excel;

                application.DefaultVersion = ExcelVersion.Excel2016;
                var workBook = application.Workbooks.Create();

                // Must run before any Populate call, because PopulateWorksheetHeader applies
                // _boldStyle to row 1 of every sheet.
                CreateWorkbookStyles(workBook);

                // Headers come from the keys of an empty template instance and each row from the
                // values of a real instance, so columns line up only if MapToDictionary yields the
                // same keys in the same order for both. The selector keeps only sub-events in the
                // Active state.
                PopulateChildSubEvents(MobileResources.Baths,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new BathEvent().MapToDictionary().Keys.ToList(),
                    x => x.Baths.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                // The same volume unit is passed to both the header and the value mapping so that
                // the header and the numbers in its column use one unit.
                PopulateChildSubEvents(MobileResources.Bottles,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new BottleEvent().MapToDictionary(_preferencesService.UnitOfMeasureVolume).Keys.ToList(),
                    x => x.Bottles.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureVolume).Values.ToList());

                PopulateChildSubEvents(MobileResources.BreastFeeds,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new BreastFeedEvent().MapToDictionary().Keys.ToList(),
                    x => x.BreastFeedings.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                PopulateChildSubEvents(MobileResources.Diapers,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new DiaperEvent().MapToDictionary().Keys.ToList(),
                    x => x.Diapers.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                PopulateChildSubEvents(MobileResources.Feeds,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new FeedingEvent().MapToDictionary().Keys.ToList(),
                    x => x.Feedings.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                PopulateChildSubEvents(MobileResources.HeadCircumference,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new HeadCircumferenceEvent().MapToDictionary(_preferencesService.UnitOfMeasureLength).Keys.ToList(),
                    x => x.HeadCircumferences.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureLength).Values.ToList());

                PopulateChildSubEvents(MobileResources.Height,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new HeightEvent().MapToDictionary(_preferencesService.UnitOfMeasureLength).Keys.ToList(),
                    x => x.Heights.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureLength).Values.ToList());

                PopulateChildSubEvents(MobileResources.Medicines,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new MedicineEvent().MapToDictionary().Keys.ToList(),
                    x => x.Medicines.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                // Pumps come from general events, which have no child, so this sheet gets no Child
                // column.
                PopulateGeneralSubEvents(MobileResources.Pumps,
                    dailyGeneralEvents,
                    workBook,
                    new PumpEvent().MapToDictionary(_preferencesService.UnitOfMeasureVolume).Keys.ToList(),
                    x => x.Pumps.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureVolume).Values.ToList());

                PopulateChildSubEvents(MobileResources.Sleeps,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new SleepEvent().MapToDictionary().Keys.ToList(),
                    x => x.Sleeps.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary().Values.ToList());

                PopulateChildSubEvents(MobileResources.Temperature,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new TemperatureEvent().MapToDictionary(_preferencesService.UnitOfMeasureTemperature).Keys.ToList(),
                    x => x.Temperatures.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureTemperature).Values.ToList());

                PopulateChildSubEvents(MobileResources.Weights,
                    dailyChildEvents,
                    activeChildren,
                    workBook,
                    new WeightEvent().MapToDictionary(_preferencesService.UnitOfMeasureWeight).Keys.ToList(),
                    x => x.Weights.Where(x => x.State == Common.Representations.Enums.RepresentationState.Active).ToList(),
                    x => x.MapToDictionary(_preferencesService.UnitOfMeasureWeight).Values.ToList());

                // Worksheets.Create adds the new sheets after those the workbook started with, so
                // removing index 0 three times drops the three leading sheets and leaves the event
                // sheets.
                workBook.Worksheets.Remove(0);
                workBook.Worksheets.Remove(0);
                workBook.Worksheets.Remove(0);

                // Not disposed here; the caller owns the returned stream, and disposing the engine
                // at the end of the using block does not affect it.
                var memoryStream = new MemoryStream();

                // Written in the XLS format, whatever DefaultVersion was set to above.
                workBook.SaveAs(memoryStream, ExcelSaveType.SaveAsXLS);

                workBook.Close();

                return memoryStream;
            }
        }

        private void CreateWorkbookStyles(IWorkbook workBook)
        {
            // The name is added to this workbook's style collection; the Font change is applied to
            // the stored style object that headers then reference.
            _boldStyle = workBook.Styles.Add("BoldStyle");
            _boldStyle.Font.Bold = true;
        }

        /// <summary>
        /// Creates one sheet, writes the Child column plus headers, then one row per sub-event in
        /// the order of dailyChildEvents and, within each, the order the selector returns. Daily
        /// events with no matching sub-events add no rows.
        /// </summary>
        private void PopulateChildSubEvents<T>(string worksheetName, IList<DailyChildEvent> dailyChildEvents, IList<Child> activeChildren, IWorkbook workBook, IList<string> headers, Func<DailyChildEvent, IList<T>> retrieveSubEvents, Func<T, IList<string>> retrieveSubEventValues) where T : new()
        {
            workBook.Worksheets.Create(worksheetName);

            // The sheet is fetched back by name, so worksheetName must be the name just used in
            // Create.
            var worksheet = workBook.Worksheets[worksheetName];

            PopulateWorksheetHeader(headers, worksheet);

            // Row 1 holds the header, so data starts at row 2.
            int currentRow = 2;

            foreach (var currentDailyChildEvent in dailyChildEvents)
            {
                // Falls back to an empty string when the child is not in activeChildren, so the
                // cell is blank rather than the lookup failing.
                var currentChildName = activeChildren.FirstOrDefault(x => x.ChildId == currentDailyChildEvent.ChildId)?.Name ?? "";

                foreach (var currentSubEvent in retrieveSubEvents(currentDailyChildEvent))
                {
                    PopulateWorkSheetValue(retrieveSubEventValues(currentSubEvent), currentChildName, currentRow, worksheet);

                    // Advances even when PopulateWorkSheetValue returned early for empty values,
                    // which leaves that row blank.
                    currentRow++;
                }
            }
        }

        /// <summary>
        /// Same layout as PopulateChildSubEvents but without the Child column, since general events
        /// are not tied to a child.
        /// </summary>
        private void PopulateGeneralSubEvents<T>(string worksheetName, IList<DailyGeneralEvent> dailyGeneralEvents, IWorkbook workBook, IList<string> headers, Func<DailyGeneralEvent, IList<T>> retrieveSubEvents, Func<T, IList<string>> retrieveSubEventValues) where T : new()
        {
            workBook.Worksheets.Create(worksheetName);

            var worksheet = workBook.Worksheets[worksheetName];

            PopulateWorksheetHeader(headers, worksheet, false);

            int currentRow = 2;

            foreach (var currentDailyChildEvent in dailyGeneralEvents)
            {
                foreach (var currentSubEvent in retrieveSubEvents(currentDailyChildEvent))
                {
                    // The empty name is ignored because includeChildNameColumn is false.
                    PopulateWorkSheetValue(retrieveSubEventValues(currentSubEvent), "", currentRow, worksheet, false);

                    currentRow++;
                }
            }
        }

        /// <summary>
        /// Writes row 1, optionally with the Child label in column 1, then shifts every header
        /// right by columnLocator. Autofit follows each write so column widths match the header
        /// text.
        /// </summary>
        private void PopulateWorksheetHeader(IList<string> headers, IWorksheet worksheet, bool includeChildNameColumn = true)
        {
            // Makes the whole header row bold, not just the cells written below.
            worksheet.SetDefaultRowStyle(1, 1, _boldStyle);

            int columnLocator = 0;

            if (includeChildNameColumn)
            {
                worksheet.Range[1, 1].Value = MobileResources.Child;
                worksheet.AutofitColumn(1);

                columnLocator = 1;
            }

            // Example: with the Child column and 3 headers, i runs 2 to 4 and reads headers[0] to
            // headers[2]; without it, i runs 1 to 3 and reads the same indices.
            for (int i = 1 + columnLocator; i <= headers.Count + columnLocator; i++)
            {
                // A cell that already has text is left as it is, so an existing value is never
                // overwritten.
                if (string.IsNullOrWhiteSpace(worksheet.Range[1, i].Value))
                {
                    worksheet.Range[1, i].Value = headers[i - (1 + columnLocator)];
                }

                worksheet.AutofitColumn(i);
            }

            // Freezing at cell A2 keeps row 1 visible while the data scrolls.
            worksheet.Range[2, 1].FreezePanes();
        }

        /// <summary>
        /// Writes one data row using the same column offset as PopulateWorksheetHeader, so value n
        /// lands under header n.
        /// </summary>
        private static void PopulateWorkSheetValue(IList<string> eventValues, string currentChildName, int currentRow, IWorksheet worksheet, bool includeChildNameColumn = true)
        {
            // A null or empty value list writes nothing, not even the child name, but the caller
            // still counts the row.
            if (eventValues.IsNullOrEmpty())
            {
                return;
            }

            int columnLocator = 0;

            if (includeChildNameColumn)
            {
                // The name is written on every row, so the same child appears once per sub-event.
                worksheet.Range[currentRow, 1].Value = currentChildName;

                columnLocator = 1;

                worksheet.AutofitColumn(1);
            }

            // Columns are autofitted after each value, so widths grow to the longest text written
            // so far in that column.
            for (int i = 1 + columnLocator; i <= eventValues.Count + columnLocator; i++)
            {
                if (string.IsNullOrWhiteSpace(worksheet.Range[currentRow, i].Value))
                {
                    worksheet.Range[currentRow, i].Value = eventValues[i - (1 + columnLocator)];
                }

                worksheet.AutofitColumn(i);
            }
        }
    }
}
