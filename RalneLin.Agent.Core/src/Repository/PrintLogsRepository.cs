/*
 * Stores the latest print log for each advertisement duration in printLogs.json through the base
 * repository; saving a log replaces any earlier log with the same duration and rewrites the whole
 * file.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Models.Displays;

using Microsoft.Extensions.Logging;

namespace RalneLin.Agent.Core.Repository
{
    public class PrintLogsRepository : JsonRepository<ConcurrentDictionary<AdvertisementDuration, PrintLog>>
    {
        [Android.Runtime.Preserve]
        // ReSharper disable once SuggestBaseTypeForParameter
        public PrintLogsRepository(ILogger<PrintLogsRepository> logger, ApplicationDirectories appDir)
            : base(logger, GetJsonPath(appDir))
        {
        }

        private static string GetJsonPath(ApplicationDirectories appDir)
        {
            return System.IO.Path.Combine(appDir.Data, "printLogs.json");
        }

        protected override ConcurrentDictionary<AdvertisementDuration, PrintLog> DefaultModel()
        {
            return new ConcurrentDictionary<AdvertisementDuration, PrintLog>();
        }

        public async Task SavePrintLogAsync(PrintLog log)
        {
            (await GetModelAsync())[log.Duration] = log;
            await SaveChanges();
        }

        internal async Task<IDictionary<AdvertisementDuration, PrintLog>> GetPrintLogs()
        {
            // Copies the shared model, so adding or removing entries in the returned dictionary
            // leaves the stored model unchanged.
            return new Dictionary<AdvertisementDuration, PrintLog>(await GetModelAsync());
        }
    }
}
