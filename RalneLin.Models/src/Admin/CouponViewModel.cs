/*
 * Carries a coupon's fields for admin editing: identity, code, activation, type and value,
 * validity dates, usage limits, and a draft link with network and budget; it holds no logic.
 */
using System;
using RalneLin.Models.Common;

namespace RalneLin.Models.Admin
{
    public class CouponViewModel
    {
        public Guid? Id { get; set; }

        public string Title { get; set; }

        public string Code { get; set; }

        public bool IsActive { get; set; }

        public CouponType? Type { get; set; }

        /// <summary>
        /// What Value means depends on Type, which is either AddCredit or PercentageDiscount.
        /// </summary>
        public decimal Value { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? Usages { get; set; }

        public int? LimitTo { get; set; }

        public decimal? MinValueToApply { get; set; }

        public string network { get; set; }

        public decimal budget { get; set; }

        public Guid draftId { get; set; }
    }
}
