/*
 * Holds one decimal amount whose form label is looked up from a localized resource class.
 */
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Globalization.Common;

namespace RalneLin.Models.Common
{
    public class AmountModel
    {
        [Display(Name = "Amount", ResourceType = typeof(Globalization.Common.AmountModel))]
        public decimal Amount { get; set; }
    }
}
