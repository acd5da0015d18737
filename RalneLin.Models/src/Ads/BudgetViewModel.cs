/*
 * Holds three budget amounts, confirmed, maximum and reserved, each labelled through a key in the
 * Globalization.Ads Budget resource class.
 */
using RalneLin.Models.Globalization.Ads;
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Ads
{
    public class BudgetViewModel
    {
        [Display(Name = "Confirmed", ResourceType = typeof(Budget))]
        public decimal Confirmed { get; set; }

        [Display(Name = "Max", ResourceType = typeof(Budget))]
        public decimal Max { get; set; }

        [Display(Name = "Reserved", ResourceType = typeof(Budget))]
        public decimal Reserved { get; set; }
    }
}
