/*
 * Holds the input and state of an ad form: name, description, optional bid, dates, duration,
 * distribution, chosen displays, main and extra file, total and daily budgets, draft data, an
 * optional coupon and provider settings. The Display attributes take their labels from the
 * Globalization.Ads.AdvertisementViewModel resources, looked up by name through nameof. Renaming a
 * resource entry therefore breaks the build here instead of failing when the label is looked up at
 * run time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using RalneLin.Models.Common;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Displays;
using RalneLin.Models.Admin;

namespace RalneLin.Models.Ads
{
    public class AdvertisementViewModel
    {
        public int Id { get; set; }

        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.Name), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public string  Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Null when no bid is given; a plain decimal would force zero.
        /// </summary>
        public decimal? Bidding { get; set; }

        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.StartDate), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public DateTimeOffset StartDate { get; set; }

        /// <summary>
        /// Null means no end date is set, while StartDate is always present.
        /// </summary>
        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.EndDate), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public DateTimeOffset? EndDate { get; set; }
        public AdvertisementDuration Duration { get; set; }
        public DistributionType Distribution { get; set; }

        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.Displays), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public IEnumerable<DisplayDuration> Displays { get; set; }
        public IEnumerable<DisplayModel> DisplaysModel { get; set; }
        public FileModel File { get; set; }
        public FileModel FileAditional { get; set; }

        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.Budget), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public BudgetViewModel Budget { get; set; }
        [Display(Name = nameof(Globalization.Ads.AdvertisementViewModel.DailyBudget), ResourceType = typeof(Globalization.Ads.AdvertisementViewModel))]
        public BudgetViewModel DailyBudget { get; set; }
        public bool displaysLoaded { get; set; }
        public int[] ProportionsUploaded { get; set; }
        public string DraftId { get; set; }
        public string URLDraft{ get; set; }
        /// <summary>
        /// Null when no coupon applies.
        /// </summary>
        public Guid? CouponId { get; set; }
        public string MyRalnelinNetwork { get; set; }
        public bool Partner { get; set; }
        /// <summary>
        /// Tri-state: null stays distinct from an explicit true or false.
        /// </summary>
        public bool? UnlimitedDailyBudgets { get; set; }
        /// <summary>
        /// Null when no provider id is set; UsingDefaultProvider is a separate flag.
        /// </summary>
        public int? ProviderId { get; set; }
        public bool UsingDefaultProvider { get; set; }
    }
}
