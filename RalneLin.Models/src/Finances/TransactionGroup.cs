namespace RalneLin.Models.Finances
{
    /// <summary>
    /// Values are stored with transactions; the ScreenRenenue spelling is kept because renaming it
    /// changes the member name.
    /// </summary>
    public enum TransactionGroup : byte
    {
        /// <summary>
        /// Corresponds to a transaction that has no grouping
        /// </summary>
        None = 0,

        /// <summary>
        /// Corresponds to a transaction that releases a value to the display's owner
        /// </summary>
        ScreenRenenue = 1,

        /// <summary>
        /// Corresponds to a transaction that release a value to affiliates
        /// </summary>
        Commission = 2,

        /// <summary>
        /// Corresponds to a direct transaction to the user
        /// </summary>
        Cashback = 3
    }
}
