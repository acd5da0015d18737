/*
 * Lists the messages attached to finance transactions as a short-backed enum, each member given a
 * fixed number from 0 to 16 and a localized display name. Each Display attribute's Name equals its
 * member's name and is looked up in the Globalization.Finances.MetaTransactionMessage resource
 * class, which shares this enum's simple name but lives in another namespace.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Admin.Finances
{
    /// <summary>
    /// Backed by short, so numbers beyond the byte range are allowed; the explicit numbers keep
    /// each member's value fixed even if members are reordered.
    /// </summary>
    public enum MetaTransactionMessage : short
    {
        /// <summary>
        /// The ResourceType is written fully qualified because the resource class has the same
        /// simple name as this enum; an unqualified typeof(MetaTransactionMessage) here would
        /// resolve to the enum itself.
        /// </summary>
        [Display(Name = "UserRequestedPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        UserRequestedPayment = 0,

        /// <summary>
        /// A Name with no matching public static property in the resource class makes
        /// DisplayAttribute.GetName throw, so each key must exist there.
        /// </summary>
        [Display(Name = "RequestDenied", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        RequestDenied = 1,

        [Display(Name = "UserAddingCreditsUsing", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        UserAddingCreditsUsing = 2,

        [Display(Name = "AddCreditsSuccess", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        AddCreditsSuccess = 3,

        [Display(Name = "AddCreditsFail", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        AddCreditsFail = 4,

        [Display(Name = "RequestApproved", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        RequestApproved = 5,

        [Display(Name = "WaitingTransferTo", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        WaitingTransferTo = 6,

        [Display(Name = "ApprovedPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        ApprovedPayment = 7,

        [Display(Name = "RejectedPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        RejectedPayment = 8,

        [Display(Name = "RefundPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        RefundPayment = 9,

        [Display(Name = "UserAddingCreditsUsingCoupon", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        UserAddingCreditsUsingCoupon = 10,

        [Display(Name = "TaxPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        TaxPayment = 11,

        [Display(Name = "TaxDescription", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        TaxDescription = 12,

        [Display(Name = "MoneyAdded", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        MoneyAdded = 13,

        [Display(Name = "BankApprovedPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        BankApprovedPayment = 14,

        [Display(Name = "CancelCreditsByUser", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        CancelCreditsByUser = 15,

        /// <summary>
        /// Last member, at 16; a member added after it without a value would take 17.
        /// </summary>
        [Display(Name = "BankRejectPayment", ResourceType = typeof(RalneLin.Models.Globalization.Finances.MetaTransactionMessage))]
        BankRejectPayment = 16
    }
}
