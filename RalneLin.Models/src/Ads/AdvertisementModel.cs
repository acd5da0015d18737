/*
 * Holds an ad's state for listings and detail views: dates, display counts, main and extra files,
 * status, duration, distribution, prints, total and daily budgets, and a CacheFrom time stamp.
 * PartialAdvertisementModel repeats a subset of these fields (CacheFrom, the display counters,
 * Prints, PendingActions and Files) with the same names and types, so values map across one to
 * one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using RalneLin.Models.Common;

namespace RalneLin.Models.Ads
{
    public class AdvertisementModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public int TotalDisplays { get; set; }
        public int TotalDisplaysApproved { get; set; }
        public IEnumerable<FileModel> Files { get; set; }
        public IEnumerable<FileModel> AditionalFiles { get; set; }
        public AdvertisementStatus Status { get; set; }
        public Displays.AdvertisementDuration Duration { get; set; }
        public DistributionType Distribution { get; set; }
        public long Prints { get; set; }
        public BudgetViewModel Budget { get; set; }
        public int PendingActions { get; set; }
        public DateTimeOffset CacheFrom { get; set; }
        public BudgetViewModel DailyBudget { get; set; }
        public decimal TotalImpactsByPrint { get; set; }
        public string URLDraft { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit true or false.
        /// </summary>
        public bool? UnlimitedDailyBudgets { get; set; }
    }

    public class PartialAdvertisementModel
    {
        public DateTimeOffset CacheFrom { get; set; }
        public int TotalDisplays { get; set; }
        public int TotalDisplaysApproved { get; set; }
        public long Prints { get; set; }
        public int PendingActions { get; set; }
        public IEnumerable<FileModel> Files { get; set; }
    }
}
