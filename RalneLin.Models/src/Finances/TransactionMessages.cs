/*
 * Byte enum of three transaction messages, numbered 0 to 2, each labelled through a same-named key
 * in the Globalization.Finances Transaction resource class.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Finances
{
    public enum TransactionMessages : byte
    {
        /// <summary>
        /// The resource class is Transaction, not a class named after this enum.
        /// </summary>
        [Display(Name = "ScreenRevenue", ResourceType = typeof(RalneLin.Models.Globalization.Finances.Transaction))]
        ScreenRevenue = 0,

        [Display(Name = "AddingCredits", ResourceType = typeof(RalneLin.Models.Globalization.Finances.Transaction))]
        AddingCredits = 1,

        [Display(Name = "RefundRequest", ResourceType = typeof(RalneLin.Models.Globalization.Finances.Transaction))]
        RefundRequest = 2
    }
}
