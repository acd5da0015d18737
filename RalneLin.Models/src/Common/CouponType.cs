/*
 * Byte enum of two coupon kinds with literal English display names rather than resource keys.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Common
{
    public enum CouponType : byte
    {
        [Display(Name = "Add Credit")]
        AddCredit,

        [Display(Name = "Percentage Discount")]
        PercentageDiscount
    }
}
