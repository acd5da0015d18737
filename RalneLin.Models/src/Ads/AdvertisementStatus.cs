namespace RalneLin.Models.Ads
{
    /// <summary>
    /// Values are explicit so that stored statuses keep their meaning; append new members at the
    /// end.
    /// </summary>
    public enum AdvertisementStatus : byte
    {
        /// <summary>
        /// The creative hasn't finished the upload operation
        /// </summary>
        UploadPending = 0,

        Enabled = 1,

        Paused = 2,

        /// <summary>
        /// The creative finished because the date expired
        /// </summary>
        FinishedByDate = 3,

        /// <summary>
        /// The creative finished because the budget was reached
        /// </summary>
        FinishedByBudget = 4,

        Blocked = 5,

        Deleted = 6,

        Processing = 7,

        Error = 8,

        PendingApprovalAdmin = 9,

        Archived = 10,

        BlockedAndArchived = 11,

        AwaitMediaServiceConvert = 12
    }
}
