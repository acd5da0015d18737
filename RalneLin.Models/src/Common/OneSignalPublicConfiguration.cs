namespace RalneLin.Models.Common
{
    /// <summary>
    /// Public settings the client needs for OneSignal push messages.
    /// </summary>
    public class OneSignalPublicConfiguration
    {
        /// <summary>
        /// OneSignal App ID.
        /// </summary>
        public string AppId { get; set; }

        public string WelcomeMessage { get; set; }
    }
}
