using System;
using System.Globalization;

namespace RalneLin.Common
{
    /// <summary>
    /// Provides culture-specific methods.
    /// </summary>
    public static class CultureHelpers
    {
        /// <summary>
        /// Gets the neutral culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public static CultureInfo GetNeutralCulture(this CultureInfo culture)
        {
            // Stops at the invariant culture, whose name is empty, so a specific culture with no
            // neutral ancestor ends there instead of looping.
            while (!culture.IsNeutralCulture && !String.IsNullOrWhiteSpace(culture.Name))
            {
                culture = culture.Parent;
            }
            return culture;
        }
    }
}
