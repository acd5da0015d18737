/*
 * Pins down the small numeric, date, signing and string helpers with exact expected values.
 */
using System;
using System.Linq;
using RalneLin.Common;
using Xunit;

namespace RalneLin.Tests.Common
{
    public class HelpersTests
    {
        /// <summary>
        /// Ratios snap to a common one. 1366/768 is about 1.779, not exactly 16/9, and 2560/1080 is
        /// about 2.37, yet they give 16:9 and 21:9. Swapping the sides swaps the ratio.
        /// </summary>
        [Theory]
        [InlineData(1920, 1080, "16:9")]
        [InlineData(1366, 768, "16:9")]
        [InlineData(1080, 1920, "9:16")]
        [InlineData(1024, 768, "4:3")]
        [InlineData(768, 1024, "3:4")]
        [InlineData(2560, 1080, "21:9")]
        [InlineData(1080, 2560, "9:21")]
        public void SizeToAspectRatioSnapsToCommonRatios(short width, short height, string expected)
        {
            Assert.Equal(expected, ProportionUtil.SizeToAspectRatio(width, height));
        }

        [Fact]
        public void RealToFractionFindsSimpleFractionsAndRejectsBadErrors()
        {
            // -1.333 becomes -4/3 and 2.0004 becomes 2/1, so small remainders are absorbed and the
            // sign stays on the numerator.
            var f = Fraction.RealToFraction(-1.333);
            Assert.Equal((-4, 3), (f.N, f.D));
            f = Fraction.RealToFraction(2.0004);
            Assert.Equal((2, 1), (f.N, f.D));
            // An error bound of 1.0 is out of range and throws instead of returning a fraction.
            Assert.Throws<ArgumentOutOfRangeException>(() => Fraction.RealToFraction(1.5, 1.0));
        }

        [Fact]
        public void SafetyMarginTakesThePercentageOff()
        {
            Assert.Equal(90m, 100m.ApplySafetyMargin(10));
            Assert.Equal(100m, 100m.ApplySafetyMargin(0));
            // 25 less 10% is 22.5 and 35 less 10% is 31.5; they land on 22 and 32, the even
            // neighbours. A negative percentage leaves the value as it was.
            Assert.Equal((short)22, ((short)25).ApplySafetyMargin(10));
            Assert.Equal((short)32, ((short)35).ApplySafetyMargin(10));
            Assert.Equal((short)25, ((short)25).ApplySafetyMargin(-5));
        }

        [Fact]
        public void DateTimeExtensionsCountFromTheUnixEpoch()
        {
            // The 999 milliseconds are dropped, and the +2h offset at 02:00 is the same instant as
            // midnight UTC.
            Assert.Equal(1577836800L, new DateTime(2020, 1, 1, 0, 0, 0, 999).ToUnixTimestamp());
            Assert.Equal(1577836800L, new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixSecondsTimestamp());
            Assert.Equal(1577836800L, new DateTimeOffset(2020, 1, 1, 2, 0, 0, TimeSpan.FromHours(2)).ToUnixSecondsTimestamp());

            var start = new DateTime(2020, 1, 1);
            Assert.Equal(new[] { start, start.AddHours(1), start.AddHours(2) },
                         DateTimeExtensions.DateRange(start, 3, TimeSpan.FromHours(1)).ToArray());
            // The count is the number of values yielded, starting with start itself; zero yields
            // none.
            Assert.Empty(DateTimeExtensions.DateRange(start, 0, TimeSpan.FromHours(1)));
        }

        [Fact]
        public void SignGoogleUriAppendsUrlSafeSignatureOfPathAndQuery()
        {
            // The signature is taken over path and query with the given key and appended as the
            // last query parameter.
            Assert.Equal("https://maps.example.com/maps/api/staticmap?center=Paris&size=400x400&signature=8HHvsl2GfF0JPkqnGo-8A_Gs4QM=",
                         GoogleHelper.SignGoogleUri("https://maps.example.com/maps/api/staticmap?center=Paris&size=400x400",
                                                    "vNIXE0xscrmjlyV-12Nj_BvUPaw="));
        }

        [Fact]
        public void StringExtensions()
        {
            Assert.True("abcXYZ019".IsAlphanumeric());
            Assert.False("abc-1".IsAlphanumeric());
            Assert.False("".IsAlphanumeric());

            // Escaped quotes lose their backslashes and a quoted nested object comes out unquoted.
            // Text with nothing escaped is returned as is, and four backslashes become two.
            Assert.Equal("{\"a\":{\"b\":1}}", "{\\\"a\\\":\\\"{\\\\\\\"b\\\\\\\":1}\\\"}".UnescapeJson());
            Assert.Equal("plain", "plain".UnescapeJson());
            Assert.Equal(@"{""path"":""C:\\dir""}", @"{\""path\"":\""C:\\\\dir\""}".UnescapeJson());
        }
    }
}
