namespace RalneLin.Models.Finances
{
    /// <summary>
    /// Only Pending and Ok are not cancellations; the three cancelled states record who cancelled.
    /// </summary>
    public enum TransactionStatus : byte
    {
        /// <summary>
        /// Corresponds to a newly created transaction
        /// </summary>
        Pending = 0,

        /// <summary>
        /// Corresponds to a confirmed transaction
        /// </summary>
        Ok = 1,

        /// <summary>
        /// Corresponds to a transaction cancelled in the payment gateway
        /// </summary>
        CancelledByFinancialInstitution = 2,

        /// <summary>
        /// Corresponds to a transaction cancelled by admin order
        /// </summary>
        CancelledByRalneLin = 3,

        /// <summary>
        /// Corresponds to a transaction cancelled by the client
        /// </summary>
        CancelledByClient = 4
    }
}
