/*
 * Tracks placeholders per duration in seconds in two dictionaries: active ones in the persisted
 * model and pending ones only in memory. A placeholder becomes pending through
 * TrySetPendingPlaceholderForDuration or SetPlaceholderAsPending, and SetPlaceholderAsCompleted
 * promotes it to active once a matching file name is reported, then saves the model to
 * placeholders.json. Pending entries are never written, so they are lost on restart while active
 * ones are reloaded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Models.Displays;
using RalneLin.Models.Placeholders;

using ElemarJR.FunctionalCSharp;

using Microsoft.Extensions.Logging;

namespace RalneLin.Agent.Core.Repository
{
    internal class PlaceholderRepository : JsonRepository<ConcurrentDictionary<short, PlaceholderViewModel>>
    {
        /// <summary>
        /// Not part of the saved model; holds one pending placeholder per duration, and a later
        /// write for the same duration replaces the earlier one.
        /// </summary>
        private readonly ConcurrentDictionary<short, PlaceholderViewModel> pendingPlaceholders =
            new ConcurrentDictionary<short, PlaceholderViewModel>();

        [Android.Runtime.Preserve]
        // ReSharper disable once SuggestBaseTypeForParameter
        public PlaceholderRepository(ILogger<PlaceholderRepository> logger, ApplicationDirectories appDir)
            : base(logger, GetJsonPath(appDir))
        {
        }

        private static string GetJsonPath(ApplicationDirectories appDir)
        {
            return System.IO.Path.Combine(appDir.Data, "placeholders.json");
        }

        public async Task<bool> TrySetPendingPlaceholderForDuration(short duration, PlaceholderViewModel placeholder)
        {
            var model = await GetModelAsync();
            var pendingAsActive = model.TryGetValue(duration, out var active);

            // Returns false when the active placeholder for this duration already uses the same
            // file name, so an unchanged placeholder is not queued again; otherwise any earlier
            // pending entry for the duration is replaced.
            if (pendingAsActive && active.File.FileNameWithoutPath == placeholder.File.FileNameWithoutPath)
            {
                return false;
            }

            pendingPlaceholders[duration] = placeholder;

            return true;
        }

        internal Task<bool> SetPlaceholderAsCompleted(short duration, string fileName)
        {
            // The pending entry is taken out first; if its file name differs from the one just
            // finished, it is put back and false is returned, so only the matching file is
            // promoted to active and saved.
            return Option.Of(pendingPlaceholders.TryRemove(duration, out var pending) ? pending : null)
                    .Match(
                        async value =>
                        {
                            if (value.File.FileNameWithoutPath != fileName)
                            {
                                pendingPlaceholders[duration] = value;
                                Logger.LogInformation("The downloaded file is invalid. The placeholder changed midway");
                                return false;
                            }

                            await SetActivePlaceholder(duration, value);
                            Logger.LogInformation("Marked the file {File} ({Path}) as active", value.File.FileNameWithoutPath, value.File.Path);

                            return true;
                        },
                        () =>
                        {
                            Logger.LogWarning("No pending placeholder for {duration}s", duration);
                            return Task.FromResult(false);
                        });
        }

        internal async Task SetPlaceholderAsPending(short duration, PlaceholderViewModel placeholder)
        {
            // Acts only when an active placeholder exists for the duration: that entry is removed
            // from the model, the new one becomes pending and the reduced model is saved. With no
            // active entry, the given placeholder is not recorded at all.
            await Option.Of((await GetModelAsync()).TryRemove(duration, out var active) ? active : null)
                    .Match<Task>(
                        async value =>
                        {
                            pendingPlaceholders[duration] = placeholder;
                            await SaveChanges();
                        },
                        () =>
                        {
                            Logger.LogWarning("No active placeholder for {duration}s", duration);
                            return Task.FromResult(false);
                        });
        }

        internal async Task<IEnumerable<short>> GetAllDurations()
        {
            var model = await GetModelAsync();

            // Union drops duplicates; for example, active keys 15 and 30 with pending keys 30 and
            // 60 give 15, 30, 60.
            return model.Keys.Union(pendingPlaceholders.Keys);
        }

        private async Task SetActivePlaceholder(
            short duration,
            PlaceholderViewModel placeholder)
        {
            (await GetModelAsync())[duration] = placeholder;
            await SaveChanges();
        }

        public async Task<Option<PlaceholderViewModel>> TryGetActivePlaceholder(
            short duration)
        {
            var model = await GetModelAsync();
            // A missing duration gives None; pending placeholders are not consulted.
            return model.TryGetValue(duration, out var placeholder) ? placeholder : Option<PlaceholderViewModel>.None;
        }

        internal async Task RemovePlaceholder(short duration)
        {
            Logger.LogInformation($"Remove placeholder by duration={duration}");

            var placeholders = await GetModelAsync();
            var removedActive = false;

            // do not allow files to be written simultaneorsly
            lock (this)
            {
                // This lock uses the same object the base class holds while writing the file, so
                // these removals cannot happen during a save's serialization.
                pendingPlaceholders.TryRemove(duration, out _);
                removedActive = placeholders.TryRemove(duration, out _);

                Logger.LogInformation($"After try remove activePlaceholder by duration={duration}, removedActive={removedActive} " +
                                      $"just saveChanges if removedAtive is true.");
            }
                
            // Only the active model is persisted, so removing just a pending entry needs no write.
            if (removedActive) { await SaveChanges(); }
        }

        protected override ConcurrentDictionary<short, PlaceholderViewModel> DefaultModel()
        {
            return new ConcurrentDictionary<short, PlaceholderViewModel>();
        }
    }
}
