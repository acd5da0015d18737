/*
 * Turns a width and height into an aspect ratio label by snapping their quotient to common ratios
 * and converting it with Fraction.RealToFraction.
 */
using System;

namespace RalneLin.Common
{
    public class ProportionUtil
    {
        public static string SizeToAspectRatio(short width, short height)
        {
            var division = (double)width / height;

            // The branches are checked in order, so 1.667 itself snaps to 1.666. For example,
            // 1920x1080 gives 1.7778, which snaps to 1.777 and becomes 16:9.
            if ((division >= 1.2 && division <= 1.466666666666667))
                division = 1.333;
            else if (division >= 0.675 && division <= 0.825)
                division = 0.75;
            else if (division >= 1.66 && division <= 1.667)
                division = 1.666;
            else if (division >= 1.667 && division <= 1.955555555555556)
                division = 1.777;
            else if (division >= 0.50625 && division <= 0.61875)
                division = 0.5625;
            else if (division >= 2.1 && division <= 2.566666666666666)
                division = 2.333333333333333;
            else if (division >= 0.3857142857142857 && division <= 0.4714285714285715)
                division = 0.4285714285714286;

            var fraction = Fraction.RealToFraction(division);

            var aspect = fraction.N + ":" + fraction.D;

            // A quotient of 2.333... comes out as 7:3 and is reported as 21:9.
            if ((aspect.Equals("7:3")))
                aspect = "21:9";
            else if (aspect.Equals("3:7"))
                aspect = "9:21";

            return aspect;
        }
    }
}
