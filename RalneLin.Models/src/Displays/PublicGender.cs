namespace RalneLin.Models.Displays
{
    /// <summary>
    /// Corresponds to the predominant gender in the Display
    /// </summary>
    public enum PublicGender : byte
    {
        /// <summary>
        /// Corresponds to all the gender types
        /// </summary>
        All = 0,

        /// <summary>
        /// Corresponds to the male gender in the Display
        /// </summary>
        Male = 1,

        /// <summary>
        /// Corresponds to the female gender in the Display
        /// </summary>
        Female = 2,
    }
}
