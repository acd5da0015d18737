/*
 * Holds the details of one advertisement as a plain data holder with no logic: its schedule,
 * owner, budgets, coupon, provider, contact emails and attached files.
 */
using System;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using System.Collections.Generic;

namespace RalneLin.Models.Admin.Advertisement
{
    public class AdvertisementDetailsViewModel
    {
        public int AdvertisementId { get; set; }

        public string AdvertisementName { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Null when no end date is set, unlike StartDate, which always holds a value.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public int? UserId { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// The raw enum values are codes, not seconds (FifteenSeconds is 0), so convert with
        /// GetTimeSpan or ToSeconds.
        /// </summary>
        public AdvertisementDuration Duration { get; set; }

        public BudgetViewModel Budget { get; set; }

        public BudgetViewModel DailyBudget { get; set; }

        public Guid? CouponId { get; set; }

        public decimal? DiscountPercentage { get; set; }

        public int ProviderId { get; set; }

        public string ProviderName { get; set; }

        public bool UsingDefaultProvider { get; set; }

        public IEnumerable<string> UserEmails { get; set; }

        public ICollection<FileModel> Files { get; set; }
    }
}
