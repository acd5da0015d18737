/*
 * Keeps at most one reserved print per ad duration in a JSON-backed dictionary keyed by duration,
 * writing it back after each change. Adding a print for a duration that already has one replaces
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Model;
using ElemarJR.FunctionalCSharp;
using Microsoft.Extensions.Logging;

namespace RalneLin.Agent.Core.Repository
{
    /// <summary>
    /// One reserved print per duration, persisted in the Data folder.
    /// </summary>
    public class ReservedItemsRepository : JsonRepository<ConcurrentDictionary<short, ReservedPrint>>
    {
        [Android.Runtime.Preserve]
        public ReservedItemsRepository(ILogger<ReservedItemsRepository> logger, ApplicationDirectories appDir)
            : base(logger, System.IO.Path.Combine(appDir.Data, "reservedItems.json"))
        {
        }

        /// <summary>
        /// Blocks on the base class's async load at every access.
        /// </summary>
        private ConcurrentDictionary<short, ReservedPrint> Model => GetModelAsync().GetAwaiter().GetResult();

        public Option<ReservedPrint> TryGetItemByDuration(short duration)
            => Model.TryGetValue(duration, out var print) ? print : Option<ReservedPrint>.None;

        public Option<ReservedPrint> TryGetItemByPrintId(Guid printId)
            => Model.Values.FirstOrDefault(x => x.Id == printId);

        public void AddItem(ReservedPrint print)
        {
            Model[print.Duration] = print;
            // Blocks until the file is written; a failed save surfaces from Wait as an
            // AggregateException.
            SaveChanges().Wait();
        }

        public void RemoveItem(short duration)
        {
            // Saves only when something was removed, so an absent duration writes nothing.
            if (Model.TryRemove(duration, out _))
            {
                SaveChanges().Wait();
            }
        }

        protected override ConcurrentDictionary<short, ReservedPrint> DefaultModel()
            => new ConcurrentDictionary<short, ReservedPrint>();
    }
}
