/*
 * Clamps a value into the range min to max; for example, MinMax(0, 10, 15) returns 10.
 */
namespace RalneLin.Common
{
    public static class MathHelpers
    {
        public static int MinMax(int min, int max, int value)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            return value;
        }
    }
}
