namespace RalneLin.Models.Common
{
    /// <summary>
    /// Represents a language.
    /// </summary>
    public class LanguageModel
    {
        /// <summary>
        /// Record identifier.
        /// </summary>
        public short Id { get; set; }

        /// <summary>
        /// Full name of the language.
        /// Example: English.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Accronym for the language.
        /// Example: en-US.
        /// </summary>
        public string ShortName { get; set; }
    }
}
