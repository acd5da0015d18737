/*
 * Asks the server for the advertisements assigned to this display, looked up by the app token. It
 * collects the file name of every image and video creative they reference. The two name lists then
 * go to the ad file manager, which decides which locally stored files to delete. A missing token
 * skips the run, and any failure while fetching or collecting is logged rather than thrown.
 */
using Polly;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.ViewModels;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using RalneLin.Models.Placeholders;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using static System.FormattableString;

namespace RalneLin.Agent.Core.Tasks
{
    public class CheckAdvertisementFileTask : TaskBase
    {
        private readonly PrintLogsRepository printRepository;
        private readonly LogSenderService logSenderService;
        private readonly ApplicationDirectories appDirectories;
        private readonly IServiceProvider services;
        private readonly IRalneLinApiOld _api;
        private readonly ApplicationSettings _settings;
        private readonly IAdFileManager _adFileManager;

        public CheckAdvertisementFileTask(ILogger<CheckAdvertisementFileTask> logger,
            IRalneLinApiOld api,
            ApplicationSettings settings,
            PrintLogsRepository printRepository,
            LogSenderService logSenderService,
            ApplicationDirectories appDirectories,
            IServiceProvider services,
            IAdFileManager adFileManager)
            : base(logger, "CheckAdvertisementFileTask")
        {
            _api = api;
            _settings = settings;
            this.printRepository = printRepository;
            this.logSenderService = logSenderService;
            this.appDirectories = appDirectories;
            this.services = services;
            this._adFileManager = adFileManager;
        }

        /// <summary>
        /// Takes the last '/'-separated segment of the URL, e.g. "media/ads/clip.mp4" gives
        /// "clip.mp4". A null or blank URL gives an empty string, and a URL ending in '/' also
        /// yields an empty last segment.
        /// </summary>
        private string GetFileNameBy(string fileUrl)
        {
           return string.IsNullOrWhiteSpace(fileUrl) ? string.Empty :
                fileUrl.Split('/').LastOrDefault();
        }

        protected override async Task ExecuteAsync()
        {
            // Without a token there is nothing to query by, so the run ends silently.
            if (string.IsNullOrWhiteSpace(_settings.TokenApp))
            {
                return;
            }
            Logger.LogInformation("Find advertisements by tokenApp");

            try
            {
                // The policy allows up to three retries after the first try, 5 seconds apart. A
                // call that keeps failing therefore makes four attempts and waits about 15 seconds
                // before the exception reaches the catch below.
                var advertisements = await Policy.Handle<Exception>()
                    .WaitAndRetryAsync(3, _ => TimeSpan.FromSeconds(5))
                    .ExecuteAsync(async () =>
                    {
                        return await _api.FindAdvertisementsByDisplay(_settings.TokenApp);
                    });
                // Both lists stay empty when there are no advertisements or no creatives, and
                // DeleteFilesIfNeeds is still called with them.
                var adsImageFileNames = new List<string>();
                var adsVideoFileNames = new List<string>();
                if (advertisements.Count > 0)
                {
                    // The loop is skipped only when no advertisement has any creative; otherwise
                    // every advertisement is walked.
                    var hasAnyCreative = advertisements.Any(a => a.Creatives.Count > 0);
                    if (hasAnyCreative)
                    {
                        foreach (var ad in advertisements)
                        {
                            // Image creatives go into the first list and Video creatives into the
                            // second, as DeleteFilesIfNeeds takes them; other types are ignored.
                            var imageCreatives = ad.Creatives.Where(c => c.Type == FileType.Image);
                            var imageFileNames = imageCreatives.Select(c => GetFileNameBy(c.Url)).ToList();
                            if (imageFileNames.Count > 0)
                            {
                                adsImageFileNames.AddRange(imageFileNames);
                            }
                            var videoCreatives = ad.Creatives.Where(c => c.Type == FileType.Video);
                            var videoFileNames = videoCreatives.Select(c => GetFileNameBy(c.Url)).ToList();
                            if (videoFileNames.Count > 0)
                            {
                                adsVideoFileNames.AddRange(videoFileNames);
                            }
                        }
                    }
                }
                // Names may repeat when several creatives share a file; duplicates are passed on
                // as collected.
                _adFileManager.DeleteFilesIfNeeds(adsImageFileNames, adsVideoFileNames);
            }
            catch (Exception e)
            {
                // Errors from the retries, the collecting loop and the delete call all end up here
                // and are only logged.
                Logger.LogError(e, "Error to run CheckAdvertisementFileTask with errorMessage=" + e.Message);
            }
        }
    }
}
