using System;

namespace RalneLin.Common
{
    public static class NumberExtensions
    {

        /// <summary>
        /// Calcula a margem de segurança para duração.
        /// </summary>
        /// <returns>A duração com margem de segurança.</returns>
        /// <param name="value">Valor.</param>
        /// <param name="safetyMarginPercentage">Percentual da margem de segurança.</param>
        public static decimal ApplySafetyMargin(this decimal value, decimal safetyMarginPercentage)
        {
            if (safetyMarginPercentage <= 0)
                return value;

            // Reduces by the percentage, so 100 with 10 gives 90; non-positive percentages leave
            // the value unchanged.
            return value - (value * (safetyMarginPercentage / 100));
        }

        public static short ApplySafetyMargin(this short value, decimal safetyMarginPercentage)
        {
            if (safetyMarginPercentage <= 0)
                return value;

            // Rounds to even at midpoints: 25 with 10 percent is 22.5, giving 22.
            return (short)Math.Round(value - ((value * safetyMarginPercentage) / 100), MidpointRounding.ToEven);
        }
    }
}
