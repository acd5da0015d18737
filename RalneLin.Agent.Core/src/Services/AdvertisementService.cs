/*
 * Supplies the next item a player should show for a requested duration, in a V2 shape (ItemV2) and
 * a V1 shape (ItemV1). Each request first dispatches a PrintRequestedAction and then looks up a
 * locally reserved print for that duration. A usable print is returned with a confirm URL;
 * otherwise the result is a custom placeholder valid for the duration, or a default placeholder
 * built from the display read at construction. When no reserved print is found, ReserveItemService
 * is started in the background so a print can be ready for later requests.
 */
using RalneLin.Models.Displays;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalneLin.Models.Ads;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RalneLin.Agent.Core.Helpers;
using RalneLin.Agent.Core.Repository;
using ElemarJR.FunctionalCSharp;
using static ElemarJR.FunctionalCSharp.Option;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Model;
using RalneLin.Models.Common;
using RalneLin.Models.Placeholders;
using Android.Runtime;

namespace RalneLin.Agent.Core.Services
{
    /// <summary>
    /// Registered as its own type with a transient lifetime, so each resolution creates a new
    /// instance with its own captured display.
    /// </summary>
    [Inject(ServiceLifetime.Transient)]
    internal class AdvertisementService
    {
        private readonly ApplicationSettings settings;
        private readonly DisplayInfo display;
        private readonly ReservedItemsRepository reservedItemsRepository;
        private readonly ILogger<AdvertisementService> logger;
        private readonly CustomPlaceholderManager customPlaceholderManager;
        public readonly IMessageDispatcher messageDispatcher;
        private readonly ApplicationDirectories applicationDirectories;

        [Preserve]
        public AdvertisementService(ApplicationSettings settings,
            ReservedItemsRepository reservedItemsRepository,
            ILogger<AdvertisementService> logger,
            CustomPlaceholderManager customPlaceholderManager,
            IMessageDispatcher messageDispatcher, ApplicationDirectories applicationDirectories)
        {
            this.settings = settings;
            this.reservedItemsRepository = reservedItemsRepository;
            this.logger = logger;
            this.customPlaceholderManager = customPlaceholderManager;
            this.messageDispatcher = messageDispatcher;
            // The display is read once here; this instance keeps that reference even if
            // settings.CurrentDisplay is later replaced.
            this.display = settings.CurrentDisplay;
            this.applicationDirectories = applicationDirectories;
        }

        /// <summary>
        /// Hands the printed id to the background reservation, which marks that print confirmed
        /// locally, reserves the next one and then removes the printed one's slot; this returns
        /// before any of that work runs.
        /// </summary>
        internal static void ConfirmPrint(Guid printId, short duration)
        {
            ReserveItemService.ReserveNextItemAndForget(printId, duration);
        }

        /// <summary>
        /// Both Match branches yield a Task&lt;ItemV2&gt;: a found print is wrapped synchronously
        /// with Task.FromResult, while the no-print branch goes through the asynchronous
        /// placeholder lookup.
        /// </summary>
        public Task<ItemV2> GetNextItemV2(short duration, TemplateType type, string version)
        {
            return GetNextPrint(duration, type, version)
                .Match(print => Task.FromResult(new ItemV2
                {
                    PrintId = print.Id,
                    Source = print.FileName,
                    Duration = print.Duration,
                    ItemType = ItemTypeV2.Advertisement,
                    FileType = print.Type,
                    ConfirmUrl = GetConfirmUrl(print)
                }), () => GetPlaceholderItemV2(duration));
        }

        /// <summary>
        /// A valid custom placeholder wins; otherwise the default has PrintId Guid.Empty and no
        /// confirm URL, and its Source is the owner name rather than a file path.
        /// </summary>
        private async Task<ItemV2> GetPlaceholderItemV2(short duration)
        {
            return (await GetCustomPlaceholder(duration)).GetOrElse(() => new ItemV2
            {
                PrintId = Guid.Empty,
                Source = GetOwnerName(),
                Duration = duration,
                Url = display.GetDisplaysUrl(settings),
                ItemType = ItemTypeV2.Placeholder,
                FileType = null,
                ConfirmUrl = null
            });
        }

        /// <summary>
        /// Returns None when the manager has no placeholder valid for this duration. Source is
        /// relative, for example file "a.mp4" gives "placeholders/a.mp4", and PrintId is left at
        /// its default of Guid.Empty.
        /// </summary>
        public async Task<Option<ItemV2>> GetCustomPlaceholder(short duration)
        {
            var customPlaceholder = await customPlaceholderManager.GetValidPlaceholderForDuration(duration);
            return customPlaceholder.Select(p =>
                new ItemV2
                {
                    Duration = duration,
                    FileType = p.File.Type,
                    Source = GetPlaceholderFilePath(p.File.FileNameWithoutPath),
                    ItemType = ItemTypeV2.Placeholder,
                });
        }

        private static string GetPlaceholderFilePath(string fileName) => $"placeholders/{fileName}";

        /// <summary>
        /// Returns FileName unchanged; ReserveItemService fills it from GetAdFileRelativePath, so
        /// it is relative and the V1 path prefixes PublicFiles itself.
        /// </summary>
        public static string GetFullFilePath(ReservedPrint print)
        {
            return print.FileName;
        }

        public static string GetConfirmUrl(ReservedPrint item)
        {
            // Duration is formatted with the invariant culture (15 becomes "15" in the path), and
            // the id uses the "N" format: 32 hex digits without hyphens.
            return $"http://localhost:9090/confirm/{item.Duration.ToString(CultureInfo.InvariantCulture)}?printId={item.Id:N}&Version=2.0";
        }

        /// <summary>
        /// The dispatch happens on every call, even when a print is found. When none is found, a
        /// background reservation starts with Guid.Empty, since there is no printed item to
        /// confirm; the caller still receives None.
        /// </summary>
        public Option<ReservedPrint> GetNextPrint(short duration, TemplateType type, string version)
        {
            TriggerStoreDurationCommunication(duration, type, version);

            return GetNextPrint(duration, removeItem: false)
                .IfNone(() => { ReserveItemService.ReserveNextItemAndForget(Guid.Empty, duration); });
        }

        private void TriggerStoreDurationCommunication(short duration, TemplateType type, string version)
        {
            messageDispatcher
                .Dispatch(new PrintRequestedAction(duration, type, version));
        }

        private Option<ReservedPrint> GetNextPrint(short duration, bool removeItem)
        {
            return GetReservedLocalItem(duration, false);
        }

        /// <summary>
        /// The V1 entry point always dispatches TemplateType.Normal with version "1.0". It loads
        /// the custom placeholder before knowing whether it is needed, and maps a print's relative
        /// file name onto the PublicFiles directory.
        /// </summary>
        public async Task<ItemV1> GetNextItemAndConfirm(short duration)
        {
            TriggerStoreDurationCommunication(duration, TemplateType.Normal, "1.0");
            var activePlaceholder = await GetCustomPlaceholder(duration);
            var defaultPlaceholderResult = new ItemV1
            {
                PrintId = Guid.Empty,
                Type = "placeholder",
                Source = string.Empty,
                Url = display.GetDisplaysUrl(settings)
            };

            return GetNextPrint(duration, removeItem: true).Match(print =>
                new ItemV1
                {
                    PrintId = print.Id,
                    Source = applicationDirectories.PublicFiles + "/" + GetFullFilePath(print),
                    Type = MapPrintTypeToItemV1(print.Type),
                    ConfirmUrl = GetConfirmUrl(print),
                    Duration = print.Duration
                },
                () =>
                {
                    // Same as the IfNone branch of the V2 path: start a background reservation
                    // without a print to confirm.
                    ReserveItemService.ReserveNextItemAndForget(Guid.Empty, duration);

                    if (activePlaceholder.IsSome)
                    {
                        var customPlaceholder = activePlaceholder.GetOrElse(() => new ItemV2());
                        var path = applicationDirectories.PublicFiles + "/" + customPlaceholder.Source;
                        // If the placeholder file is not on disk under PublicFiles, the default
                        // placeholder is returned so the player is not pointed at a missing file.
                        if (!File.Exists(path))
                            return defaultPlaceholderResult;

                        return new ItemV1
                        {
                            PrintId = Guid.Empty,
                            Type = "placeholder",
                            Source = path,
                        };
                    }
                    return defaultPlaceholderResult;
                });
        }

        private string GetOwnerName()
        {
            // Company takes precedence; an empty or null Company falls back to DisplayNameRaw, and
            // a null display yields a null Source.
            return display != null
                ? (string.IsNullOrEmpty(display.Company) ? display.DisplayNameRaw : display.Company)
                : null;
        }

        /// <summary>
        /// V1 only knows images and videos. Any other FileType throws ArgumentException inside the
        /// Match in GetNextItemAndConfirm, where it is not caught.
        /// </summary>
        private static string MapPrintTypeToItemV1(FileType type)
        {
            switch (type)
            {
                case FileType.Image:
                    return "image";
                case FileType.Video:
                    return "video";
                default:
                    throw new ArgumentException(nameof(type));
            }
        }


        /// <summary>
        /// Each hand-out stamps PrintDate with UtcNow and increments AttemptPrint. A print first
        /// handed out more than 3 hours ago is removed from the repository but still returned. For
        /// example, stamped at 10:00 and requested at 13:30: 10:00 plus 3h is 13:00, which is
        /// earlier than 13:30. A confirmed print that is not being removed triggers ConfirmPrint
        /// instead of being returned. Any exception, including the stuck-print one below, ends in
        /// the catch and yields None.
        /// </summary>
        private Option<ReservedPrint> GetReservedLocalItem(short duration, bool removeItem)
        {
            try
            {
                return reservedItemsRepository.TryGetItemByDuration(duration)
                    .Map(print =>
                    {
                        logger.LogInformation($"Print Date {print.PrintDate}");
                        // PrintDate is set from UtcNow below, as it is compared here.
                        var isAftertime = print.PrintDate.HasValue && print.PrintDate.Value.AddHours(3) < DateTime.UtcNow;
                        logger.LogInformation($"Print {(isAftertime ? "is" : "not is")} Aftertime");

                        if (print.PrintDate.HasValue && isAftertime)
                        {
                            logger.LogInformation($"Setting Remove Item");
                            removeItem = true;
                        }

                        if (removeItem)
                        {
                            reservedItemsRepository.RemoveItem(duration);
                            logger.LogInformation("Removing Item!");
                        }
                        else if (print.Confirmed)
                        {
                            ConfirmPrint(print.Id, print.Duration);
                            logger.LogInformation("Confirming Print");
                            return null;
                        }


                        // Verificação para ver se alguma print ficou "presa", se foi chamada e não confirmada depois de 3x
                        if (print.PrintDate.HasValue && print.AttemptPrint == 3)
                        {
                            reservedItemsRepository.RemoveItem(duration);
                            throw new Exception("Print não confirmado!");
                        }

                        print.PrintDate = DateTime.UtcNow;
                        print.AttemptPrint++;
                        logger.LogInformation($"Setting new Date Print {print.PrintDate}");

                        return print;
                    });
            }
            catch (Exception e)
            {
                // Event id 5; returning None sends callers to the placeholder path, which also
                // starts a new reservation.
                logger.LogError(5, e, "Failed to get the reserved local item for {Duration} seconds",
                    duration);

                return None;
            }
        }

        /// <summary>
        /// Builds a chain of messages recursively. An outer "A" with inner "B" gives
        /// "A\r\nInnerException: B", and each deeper level is appended the same way. A non-empty
        /// msgs argument replaces the outer exception's own message, and a null exception gives an
        /// empty string.
        /// </summary>
        internal string GetExceptionMessages(Exception e, string msgs = "")
        {
            if (e == null)
                return string.Empty;

            if (msgs == "")
                msgs = e.Message;

            if (e.InnerException != null)
                msgs += "\r\nInnerException: " + GetExceptionMessages(e.InnerException);

            return msgs;
        }
    }

}
