/*
 * Reports this display to the server and applies what comes back. Each run first trims the log
 * directory if it has grown too large. It then builds a ping from merged device information and
 * stored print logs, sends it with retries, and receives the display model. The returned
 * placeholders get their file host rewritten, and the stored display settings are replaced only
 * when the model changed. Logs are uploaded on request, and the placeholders are saved through a
 * scoped CustomPlaceholderManager.
 */
using RalneLin.Agent.Core.Helpers;
using Polly.Retry;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Models.Displays;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Polly;
using RalneLin.Models.Placeholders;

namespace RalneLin.Agent.Core.Tasks
{
    public class PingTask : TaskBase
    {
        private readonly PrintLogsRepository printRepository;
        private readonly LogSenderService logSenderService;
        private readonly ApplicationDirectories appDirectories;
        private readonly IServiceProvider services;
        private readonly IDeviceInfoProvider[] deviceInfoProviders;
        private readonly IRalneLinApiOld _api;
        private readonly ApplicationSettings _settings;
        /// <summary>
        /// One policy is shared by every run: three retries of RefreshInfo, 10 seconds apart, after
        /// the first attempt.
        /// </summary>
        private AsyncRetryPolicy retryPolicy;

        public PingTask(ILogger<PingTask> logger, IRalneLinApiOld api,
            ApplicationSettings settings,
            IEnumerable<IDeviceInfoProvider> deviceInfoProviders,
            PrintLogsRepository printRepository,
            LogSenderService logSenderService,
            ApplicationDirectories appDirectories,
            IServiceProvider services)
            : base(logger, "PingTask")
        {
            _api = api;
            _settings = settings;
            // Copied into an array so the index used in GetDeviceInfo's error log lines up with
            // the order in which the providers are queried.
            this.deviceInfoProviders = deviceInfoProviders.ToArray();
            this.printRepository = printRepository;
            this.logSenderService = logSenderService;
            this.appDirectories = appDirectories;
            this.services = services;
            retryPolicy = Policy.Handle<Exception>()
                    .WaitAndRetryAsync(3, _ => TimeSpan.FromSeconds(10));
        }

        protected override async Task ExecuteAsync()
        {
            if (!_settings.HasValidDisplay)
            {
                Logger.LogInformation("No Display configured. We won't even try to ping");
                return;
            }

            DeleteBigFiles();
            AgentDisplayModel newInfo;
            try
            {
                var pingModel = await GetPingModelAsync();
                // An exception from building the model, or from all four RefreshInfo attempts,
                // lands in the catch and ends this run without touching settings.
                newInfo = await retryPolicy.ExecuteAsync(async () => await _api.RefreshInfo(pingModel));
            }
            catch (Exception e)
            {
                Logger.LogWarning("Connection to server failed! message=" + e.Message);
                return;
            }

            if (newInfo == null)
            {
                Logger.LogWarning("No info from the ping, at all");
                return;
            }

            try
            {
                if (newInfo.Placeholders.Count > 0)
                {
                    // Rewrites the host of every placeholder file URI in place. The comparison,
                    // the saved settings and the saved placeholders below all see the rewritten
                    // address.
                    foreach (var item in newInfo.Placeholders)
                    {
                        item.Value.File.Uri =  new Uri(item.Value
                            .File.Uri.ToString().Replace("api.ralnelin.com", "api2.ralnelin.com"));
                    }
                    // Reads the placeholder with key 15 only for logging. If that key is absent,
                    // the exception is caught below and the run goes on.
                    var firstUrl = newInfo.Placeholders[15].File.Uri.ToString();
                    Logger.LogInformation("Placeholder uri found is " + firstUrl);
                }
            }
            catch(Exception e)
            {
                Logger.LogError("Error to get placeholders, message="+ e.Message);
            }

            Logger.LogInformation("Fetched new data from the ping");
            // With no current display the null-conditional yields null, which is not true, so the
            // first ping always takes the update branch.
            if (_settings.CurrentDisplay?.IsSame(newInfo) == true)
            {
                Logger.LogInformation("Nothing changed");
            }
            else
            {
                // This compares against the display stored before SetDisplay runs. With no current
                // display a bool never equals null, so logging is reconfigured on the first update
                // too.
                if (newInfo.GenerateLogs != _settings.CurrentDisplay?.GenerateLogs)
                {
                    _settings.ConfigureLog(appDirectories.Logs, null, services, newInfo.GenerateLogs);
                }

                Logger.LogInformation("The information changed. Updating the settings");

                _settings.SetDisplay(newInfo);
                Logger.LogInformation("Settings saved.");


                if (newInfo.RequestLogs)
                {
                    await logSenderService.ZipAndSendLogsRemote(newInfo.DisplayId);
                }

            }

            // Placeholders are saved after every ping that returned info, whether or not the
            // display settings changed.
            await SavePlaceholders(newInfo.Placeholders);
        }

        private void DeleteBigFiles()
        {
            Logger.LogInformation("Create logDirectoryInfo by " + appDirectories.Logs);
            var logDirectoryInfo = new DirectoryInfo(appDirectories.Logs);

            Logger.LogInformation("Find all logFiles from " + logDirectoryInfo.FullName);
            // Only files directly in the log directory are counted; subdirectories are not
            // searched.
            var logFiles = logDirectoryInfo.GetFiles("*.*");

            Logger.LogInformation("Verify if logFiles is not null");
            if (logFiles != null)
            {
                var fileSizeInBytes = logFiles.Sum(l => l.Length);

                Logger.LogInformation($"Current logFiles total in bytes is {fileSizeInBytes}, " +
                    $"verify if greather than 50000000");
                // At or above 50,000,000 bytes the whole log directory, subfolders included, is
                // deleted; 49,999,999 bytes leaves it untouched.
                if (fileSizeInBytes >= 50000000)
                {
                    try
                    {
                        // Collecting and running pending finalizers can release file handles held
                        // by unreachable objects before the delete. Files still open make the
                        // delete throw, and that is only logged.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        Directory.Delete(appDirectories.Logs, true);
                    }
                    catch (Exception e)
                    {
                        Logger.LogWarning("Files deleted except opens with errorMessage=" + e.Message);
                    }
                }
            }
        }

        private async Task<PingModel> GetPingModelAsync()
        {
            var deviceInfo = GetDeviceInfo();
            var printLogs = GetPrintLogs();
            // Both lookups run concurrently and are complete once WhenAll returns, so reading
            // .Result below does not block.
            await Task.WhenAll(
                deviceInfo,
                printLogs
            );

            return new PingModel
            {
                DeviceInfo = deviceInfo.Result,
                PrintLogs = printLogs.Result
            };
        }

        private async Task<IDictionary<AdvertisementDuration, PrintLog>> GetPrintLogs()
        {
            try
            {
                return await printRepository.GetPrintLogs();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Could not get print logs.");
                // Returns null on failure so the ping still goes out without print logs.
                return null;
            }
        }

        private async Task<JObject> GetDeviceInfo()
        {
            var mergedInfo = new JObject();
            // Arrays from different providers are unioned. For a value property present in several
            // providers the later one wins, including a later null.
            var mergeSettings = new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Union,
                MergeNullValueHandling = MergeNullValueHandling.Merge
            };

            // Select is lazy, so each provider's GetInfo starts only when the loop reaches it.
            // Providers are therefore queried one after another, and i tracks the current one for
            // the error log.
            var tasks = deviceInfoProviders.Select(x => x.GetInfo());
            var i = 0;
            foreach (var task in tasks)
            {
                try
                {
                    var info = await task;
                    mergedInfo.Merge(info, mergeSettings);
                }
                catch (Exception e)
                {
                    Logger.LogError(14, e, "Failed to query device info from provider {Provider}",
                        deviceInfoProviders[i].GetType().FullName);
                }
                i++;
            }
            return mergedInfo;
        }

        private static Task SavePlaceholders(Dictionary<short, PlaceholderViewModel> placeholders)
        {
            return IoC.BeginScope(IoC.Services, async provider =>
            {
                var placeholderService = provider.GetRequiredService<CustomPlaceholderManager>();
                // Calls TrimPlaceholders with the full set of new keys before setting each
                // placeholder one at a time.
                await placeholderService.TrimPlaceholders(placeholders.Keys);
                foreach (var (key, value) in placeholders.GetValues())
                {
                    await placeholderService.SetPlaceholderForDuration(key, value);
                }
            });
        }
    }
}
