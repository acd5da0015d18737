/*
 * Records an event on a transaction: an optional value, a description, a creation time and a
 * message enum.
 */
using System;
using RalneLin.Models.Admin.Finances;
using RalneLin.Models.Admin;

namespace RalneLin.Models.Finances
{
    public class MetaTransactionModel
    {
        public long Id { get; set; }

        public int TransactionId { get; set; }

        public decimal? Value { get; set; }

        public MetaTransactionMessage MetaTransactionMessage { get; set; }

        /// <summary>
        /// Computed on each read from the enum via GetDisplayName, so it is never stored
        /// separately.
        /// </summary>
        public string Message => this.MetaTransactionMessage.GetDisplayName();

        public string Description { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
