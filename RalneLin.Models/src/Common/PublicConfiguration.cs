namespace RalneLin.Models.Common
{
    /// <summary>
    /// Contains public values that client libraries require.
    /// </summary>
    public class PublicConfiguration
    {
        /// <summary>
        /// Facebook Application ID.
        /// </summary>
        public string FbAppId { get; set; }

        /// <summary>
        /// Paypal Client ID.
        /// </summary>
        public string PayPalClientId { get; set; }

        /// <summary>
        /// OneSignal App ID.
        /// </summary>
        public OneSignalPublicConfiguration OneSignal { get; set; }

        /// <summary>
        /// Configuration about percentage difference allows for advertisements monetization range.
        /// For example: 5 (percentage) increases maximum cost (set by ad owner) by 5% and decreases minimum cost by 5%.
        /// </summary>
        public decimal SafetyMarginAdvertisementPricePercentage { get; set; }
    }
}
