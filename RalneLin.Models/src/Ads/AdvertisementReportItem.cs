/*
 * Holds one row of an advertisement report per display: print totals and value, impact per print,
 * group, company, owner and address; no logic.
 */
namespace RalneLin.Models.Ads
{
    public class AdvertisementReportItem
    {
        public decimal TotalPrintValue { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public long TotalPrints { get; set; }

        public decimal ImpactPerPrint { get; set; }

        public string Company { get; set; }

        public string UserDisplayName { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Nullable, unlike TotalPrints.
        /// </summary>
        public long? TotalImpacts { get; set; }
    }
}
