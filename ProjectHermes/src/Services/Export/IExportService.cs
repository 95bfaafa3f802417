/*
 * Combines the daily child event and daily general event lists into one exported data Stream,
 * produced asynchronously.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;

namespace ProjectHermes.Services.Export
{
    public interface IExportService
    {
        Task<Stream> ExportData(IList<DailyChildEvent> dailyChildEvents, IList<DailyGeneralEvent> dailyGeneralEvents);
    }
}
