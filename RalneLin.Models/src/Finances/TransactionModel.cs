/*
 * Holds a user's transaction with its value, taxes, compiled value, status, timestamps and meta
 * transactions. Description returns the display name of Message when one is set and otherwise
 * whatever text was assigned.
 */
using System;
using System.Collections.Generic;
using RalneLin.Models.Admin;

namespace RalneLin.Models.Finances
{
    public class TransactionModel
    {
        private string _description;

        public int Id { get; set; }

        public decimal Value { get; set; }

        public string Description
        {
            get
            {
                // Setting Description while Message has a value still stores the text, but reads
                // return the enum's display name until Message is cleared.
                return this.Message.HasValue ? this.Message.Value.GetDisplayName() : _description;
            }

            set
            {
                _description = value;
            }
        }

        public TransactionMessages? Message { get; set; }

        public TransactionStatus Status { get; set; }

        public decimal RalneLinTax { get; set; }

        public decimal Tax { get; set; }

        public decimal CompiledValue { get; set; }

        public int UserId { get; set; }

        public DateTime LastChangedAt { get; set; }

        public DateTime CreatedAt { get; set; }

        public IEnumerable<MetaTransactionModel> MetaTransactions { get; set; }
    }
}
