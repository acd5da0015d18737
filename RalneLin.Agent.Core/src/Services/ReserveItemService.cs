/*
 * Reserves the next advertisement print from the server in the background and stores it locally so
 * AdvertisementService can hand it out. A static flag guarded by a lock allows one reservation at
 * a time, and overlapping calls return at once without being queued. Each run opens a DI scope and
 * resolves a fresh instance. It then marks the last print confirmed, asks the server for the next
 * ad for the duration, and either queues the ad's file for download or saves the print record.
 * Finally it removes the last print's slot.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Model;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Helpers;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Android.Runtime;

namespace RalneLin.Agent.Core.Services
{
    [Inject(ServiceLifetime.Transient)]
    internal class ReserveItemService
    {
        private readonly ReservedItemsRepository reservedItemsRepository;
        private readonly IAdFileManager fileManager;
        private readonly ApplicationSettings settings;
        private readonly IRalneLinApiOld api;
        /// <summary>
        /// Static, so the lock and the flag below are shared by every instance and every caller.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static bool IsReservingNextItem;

        [Preserve]
        public ReserveItemService(ApplicationSettings settings, IRalneLinApiOld api, IAdFileManager fileManager,
            ReservedItemsRepository reservedItemsRepository)
        {
            this.settings = settings;
            this.api = api;
            this.fileManager = fileManager;
            this.reservedItemsRepository = reservedItemsRepository;
        }

        /// <summary>
        /// Fire-and-forget: async void means callers cannot await it or see its exceptions, so
        /// every failure is logged inside the scope.
        /// </summary>
        public static async void ReserveNextItemAndForget(Guid lastPrintId, short duration)
        {
            lock (SyncRoot)
            {
                // While a run is in progress, another call returns here even if it asks for a
                // different duration, and that request is dropped.
                if (IsReservingNextItem) return;
                IsReservingNextItem = true;
            }

            // Yields so the caller continues before any scope or server work starts.
            await Task.Yield();

            await IoC.BeginScope(IoC.Services, async services =>
            {
                var logger = services.GetRequiredService<ILogger<ReserveItemService>>();

                try
                {
                    logger.LogInformation($"START ReserveNextItemAndForget");
                    var service = services.GetService<ReserveItemService>();
                    await service.ReserveNextItem(lastPrintId, duration, logger);
                    // Runs only after a successful reservation; it deletes the repository entry
                    // stored under the last print's duration.
                    service.RemoveItem(lastPrintId);
                    logger.LogInformation($"END ReserveNextItemAndForget");
                }
                catch (Exception ex)
                {
                    // HttpRequestException indicates that there is a connectivity issue.
                    if (ex is HttpRequestException)
                        logger
                            .LogWarning(
                                6,
                                ex,
                                "Could not reserve the next item for duration {Duration} and last print id ({LastPrintId})",
                                duration,
                                lastPrintId);
                    else
                        logger
                            .LogWarning(
                                7,
                                ex,
                                "Could not reserve the next item for duration {Duration} and last print id ({LastPrintId})",
                                duration,
                                lastPrintId);
                }
                finally
                {
                    // The flag is reset in finally, so a failed run does not block later
                    // reservations.
                    lock (SyncRoot)
                    {
                        IsReservingNextItem = false;
                    }
                }
            });
        }

        /// <summary>
        /// Marking the last print confirmed happens before the token check, so it occurs even when
        /// no server call is made.
        /// </summary>
        private async Task ReserveNextItem(Guid lastPrintId, short duration,
            ILogger<ReserveItemService> logger)
        {
            logger.LogInformation($"MarkPrintAsConfirmedLocaly, lastPrintId: {lastPrintId}");
            MarkPrintAsConfirmedLocaly(lastPrintId);

            if (settings.TokenApp == null)
            {
                logger.LogWarning($"settings.TokenApp is null, skiping reserve next print");
                return;
            }

            logger.LogInformation(
                $"Starting reserve new print, duration: {duration}, lastPrintId: {lastPrintId}");
            // get ad and print from server
            var ad = await api.GetNextAdvertisement(settings.TokenApp, duration, lastPrintId);

            // the server is telling that we have no ads to reserve, 
            // so we just return here.
            if (ad == null)
            {
                logger.LogInformation($"Server returning NO print");
                return;
            }

            // The display is updated from the response before the PrintId check, so it is
            // refreshed even when the server has no print to give.
            settings.UpdateDisplay(ad);

            if (ad.PrintId == null)
            {
                logger.LogInformation($"Server returning NO print");
                return;
            }

            try
            {
                logger.LogInformation(
                    $"Print reserved, ID {ad.PrintId}, FileUri: {ad.FileUri}, AdvertisementId: {ad.AdvertisementId}");
            }
            catch (Exception e)
            {
                logger.LogError("Can't log print reserved data", e);
            }

            // PrintId is known to be non-null here because of the check above.
            var print = SimpleAdvertisementToPrint(duration, ad);

            // When the file must be downloaded, the ad is only queued and no repository record is
            // written in this branch.
            if (fileManager.AdvertisementNeedToBeDownloaded(ad))
            {
                logger.LogInformation("Ad filed needs to be downloaded, adding to the queue");
                await fileManager.AddAdToDownloadQueueIfNew(ad);
            }

            else
            {
                logger.LogInformation("Ad already downloaded, saving in local database");
                // Prevents a second record for the same print id when the server returns a print
                // that is already stored.
                if (reservedItemsRepository.TryGetItemByPrintId(print.Id).IsNone)
                    reservedItemsRepository.AddItem(print);
            }
        }

        /// <summary>
        /// Does nothing when no record has this id; otherwise AddItem is called with the same
        /// record to save the updated flag.
        /// </summary>
        private void MarkPrintAsConfirmedLocaly(Guid lastPrintId)
        {
            reservedItemsRepository.TryGetItemByPrintId(lastPrintId).Match(print =>
            {
                print.Confirmed = true;
                reservedItemsRepository.AddItem(print);
            });
        }

        /// <summary>
        /// Removal is by the found record's duration, since the repository deletes by duration;
        /// nothing happens if no record has this id.
        /// </summary>
        private void RemoveItem(Guid printId)
        {
            reservedItemsRepository.TryGetItemByPrintId(printId).Match(
                print =>
                {
                    reservedItemsRepository.RemoveItem(
                        print.Duration);
                },
                DelegateHelpers.Noop);
        }

        /// <summary>
        /// FileName holds the file manager's relative path, and Duration is the requested one
        /// rather than a value from the ad.
        /// </summary>
        private ReservedPrint SimpleAdvertisementToPrint(short duration, AdvertisementAgentViewModel ad)
        {
            return new ReservedPrint
            {
                Id = ad.PrintId.Value,
                FileName = fileManager.GetAdFileRelativePath(ad),
                Duration = duration,
                Type = ad.Type
            };
        }
    }
}
