/*
 * Holds a fraction as numerator N and denominator D, and finds a simple fraction within a relative
 * error of a given double.
 */
using System;

namespace RalneLin.Common
{
    public class Fraction
    {
        public Fraction(int n, int d)
        {
            this.N = n;
            this.D = d;
        }
        public Int32 N { get; private set; }
        public Int32 D { get; private set; }

        public static Fraction RealToFraction(double value, double error = 0.001f)
        {
            if (error <= 0.0 || error >= 1.0) {
                throw new ArgumentOutOfRangeException("error", "Must be between 0 and 1 (exclusive).");
            }

            int sign = Math.Sign(value);
            if (sign == -1) {
                value = Math.Abs(value);
            }
            // The error becomes relative to the magnitude of the value; for zero it stays
            // absolute.
            if (sign != 0) {
                error *= value;
            }

            int n = (int)Math.Floor(value);
            value -= n;
            if (value < error) {
                return new Fraction(sign * n, 1);
            }
            if ((1 - error) < value) {
                return new Fraction(sign * (n + 1), 1);
            }

            int lower_n = 0;
            int lower_d = 1;
            int upper_n = 1;
            int upper_d = 1;

            int middle_n;
            int middle_d;

            // Narrows the interval between lower and upper by their mediant until the mediant lies
            // within value plus or minus error. For example, 0.75 with error 0.00075 moves 1/2 and
            // then 2/3 into lower, and then returns 3/4.
            for (; ; ) {
                middle_n = lower_n + upper_n;
                middle_d = lower_d + upper_d;
                if (middle_d * (value + error) < middle_n) {
                    upper_n = middle_n;
                    upper_d = middle_d;
                } else if (middle_n < (value - error) * middle_d) {
                    lower_n = middle_n;
                    lower_d = middle_d;
                } else {
                    // The whole part is added back and the sign restored.
                    return new Fraction((n * middle_d + middle_n) * sign, middle_d);
                }
            }
        }

    }
}
