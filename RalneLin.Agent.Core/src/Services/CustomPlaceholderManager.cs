/*
 * Keeps one placeholder file per duration in seconds, tracking its state in PlaceholderRepository
 * and its file on disk through DownloadManager. SetPlaceholderForDuration records a new
 * placeholder as pending and queues its download. The placeholder is made active either at once,
 * when the file is already on disk, or later through SetPlaceholderAsActive. Activating a
 * placeholder deletes the previous file for that duration. TrimPlaceholders and DeleteItem remove
 * durations that are no longer wanted. GetValidPlaceholderForDuration checks that the active file
 * still exists, and dispatches PlaceholderMissingAction when it is gone.
 */
using RalneLin.Agent.Core.Helpers;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Repository;
using RalneLin.Models.Common;
using RalneLin.Models.Placeholders;
using ElemarJR.FunctionalCSharp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Services
{
    [Inject(lifetime: ServiceLifetime.Scoped)]
    class CustomPlaceholderManager
    {
        private readonly IMessageDispatcher dispatcher;
        private readonly ILogger<CustomPlaceholderManager> logger;
        private readonly DownloadManager downloader;
        private readonly PlaceholderRepository repository;

        [Android.Runtime.Preserve]
        public CustomPlaceholderManager(PlaceholderRepository repository,
            DownloadManager downloader,
            IMessageDispatcher dispatcher,
            ILogger<CustomPlaceholderManager> logger)
        {
            this.repository = repository;
            this.downloader = downloader;
            this.logger = logger;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// A false result from TrySetPendingPlaceholderForDuration means this placeholder was
        /// already recorded. The method then returns early only if its file is present. Otherwise
        /// it marks the placeholder pending again and falls through to download it again.
        /// </summary>
        public async Task SetPlaceholderForDuration(short duration, PlaceholderViewModel placeholder)
        {
            using (logger.BeginScope(nameof(SetPlaceholderForDuration) + " {Duration} {PlaceholderName}", duration, placeholder.File.FileNameWithoutPath))
            {
                var wasNewPlaceholder = await repository.TrySetPendingPlaceholderForDuration(duration, placeholder);
                if (!wasNewPlaceholder)
                {
                    if (FileExists(duration, placeholder))
                    {
                        logger.LogInformation("Tried to set the placeholder but it is already the active placeholder");
                        return;
                    }

                    logger.LogWarning("The placeholder file was active, but the file seems to be missing. It will be downloaded again.");
                    await repository.SetPlaceholderAsPending(duration, placeholder);
                }

                var file = placeholder.File;
                var downloadItem = CreateDownloadItem(duration, file);

                // QueueItem gives either an exception, which is only logged, or a flag saying the
                // file is already downloaded. When the flag is true, the placeholder is activated
                // here. When it is false, nothing more happens in this method, and activation is
                // left to SetPlaceholderAsActive.
                await downloader
                        .QueueItem(downloadItem)
                        .Match(
                          (ex) =>
                          {
                              logger.LogError(eventId: 0, exception: ex, message: "Failed to queue item");
                              return TaskHelpers.CompletedTask;
                          },
                          async (isDone) =>
                          {
                              if (isDone)
                              {
                                  logger.LogInformation("The Placeholder is already downloaded");
                                  await SetPlaceholderAsActiveInternal(duration, downloadItem);
                              }
                          });
            }
        }

        /// <summary>
        /// Rebuilds a download item from the file's Uri and Type, under FilePath.Placeholders and
        /// keyed by duration. Every method here uses this to find the file's location. file.Type is
        /// read with .Value, so it must be set.
        /// </summary>
        private IDownloadItem CreateDownloadItem(short duration, FileBaseGeneric file)
        {
            return downloader.CreateDownloadItem(file.Uri, file.Type.Value, FilePath.Placeholders, duration);
        }

        private async Task SetPlaceholderAsActiveInternal(short duration, IDownloadItem downloadItem)
        {
            // Captured before SetPlaceholderAsCompleted so that the placeholder active before this
            // change is known. Its file can then be deleted once the new one takes over.
            var currentActiveItem = await repository.TryGetActivePlaceholder(duration);
            var isPlaceholderAsActive = await repository.SetPlaceholderAsCompleted(duration, downloadItem.FileName);
            if (isPlaceholderAsActive)
            {
                logger.LogInformation("The file was marked as active. It will now be Displayed");
                currentActiveItem.Match(
                            item =>
                            {
                                var previousActiveItem = CreateDownloadItem(duration, item.File);
                                downloader.DeleteFileForItem(previousActiveItem);
                                logger.LogInformation("Deleted the previous active placeholder for {Duration} seconds. The file was {FileName}", duration, item.File.FileNameWithoutPath);
                            });
            }
            else
            {
                logger.LogInformation("The file is no longer the active placeholder. It will be deleted");
                downloader.DeleteFileForItem(downloadItem);
            }
        }

        internal async Task SetPlaceholderAsActive(short duration, IDownloadItem downloadItem)
        {
            using (logger.BeginScope(nameof(SetPlaceholderAsActive) + " {Duration} {PlaceholderName}", duration, downloadItem.FileName))
            {
                await SetPlaceholderAsActiveInternal(duration, downloadItem);
            }
        }

        /// <summary>
        /// Deletes every stored duration that is not in keys. For example, with stored durations 5,
        /// 10 and 30 and keys containing only 10, durations 5 and 30 are deleted in turn, one after
        /// another.
        /// </summary>
        internal async Task TrimPlaceholders(IEnumerable<short> keys)
        {
            using (logger.BeginScope($"{nameof(TrimPlaceholders)}"))
            {
                var durationsToRemove = (await repository.GetAllDurations()).Except(keys);
                foreach (var item in durationsToRemove)
                {
                    await DeleteItem(item);
                }
            }
        }

        /// <summary>
        /// When an entry exists, the file is deleted before the repository entry is removed. A
        /// missing duration only logs a warning and completes.
        /// </summary>
        internal Task DeleteItem(short duration)
        {
            return GetPlaceholderForDuration(duration)
                  .MatchAsync(
                      onSome: async item =>
                      {
                          var downloadItem = CreateDownloadItem(duration, item.File);
                          downloader.DeleteFileForItem(downloadItem);
                          await repository.RemovePlaceholder(duration);
                          logger.LogInformation("Deleted placeholder for {Duration} ({FileName}) because if was removed at the server", duration, item.File.FileNameWithoutPath);
                      },
                      onNone: () =>
                      {
                          logger.LogWarning("Tried to delete placeholder that does not exist");
                          return TaskHelpers.CompletedTask;
                      });
        }

        private Task<Option<PlaceholderViewModel>> GetPlaceholderForDuration(short duration)
        {
            return repository.TryGetActivePlaceholder(duration);
        }

        /// <summary>
        /// When the active placeholder's file is missing from disk, PlaceholderMissingAction is
        /// dispatched and the mapper returns null instead of the item. A missing file therefore
        /// never comes back as a usable placeholder.
        /// </summary>
        internal Task<Option<PlaceholderViewModel>> GetValidPlaceholderForDuration(short duration)
        {
            return GetPlaceholderForDuration(duration)
                  .MapResult(item =>
                  {
                      if (!FileExists(duration, item))
                      {
                          dispatcher.Dispatch(new PlaceholderMissingAction(duration, item));
                          return null;
                      }

                      return item;
                  });
        }

        private bool FileExists(short duration, PlaceholderViewModel item)
        {
            var downloadItem = CreateDownloadItem(duration, item.File);
            return downloader.FileExists(downloadItem);
        }
    }
}
