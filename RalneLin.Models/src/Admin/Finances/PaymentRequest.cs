/*
 * Describes one payment request for admin review: amount and time, the requester's identity and
 * client details, a block flag and an accusation type.
 */
using System;
using RalneLin.Models.Common;

namespace RalneLin.Models.Admin.Finances
{
    public class PaymentRequest
    {
        public int Id { get; set; }

        public DateTime RequestDate { get; set; }

        public decimal Value { get; set; }

        public string IpAddress { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string UserEmail { get; set; }

        public string RequestAgent { get; set; }

        public bool IsBlocked { get; set; }

        public AccusationType AccusationType { get; set; }

        /// <summary>
        /// Computed on each read from AccusationType through the GetDisplayName extension.
        /// </summary>
        public string Accusation => AccusationType.GetDisplayName();

        public string PaypalId { get; set; }
    }
}
