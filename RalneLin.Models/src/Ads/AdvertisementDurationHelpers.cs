using RalneLin.Models.Displays;
using System;

namespace RalneLin.Models.Ads
{
    /// <summary>
    /// Converts between the AdvertisementDuration enum and seconds. FifteenSeconds is 0 and
    /// ThirtySeconds is 1, so the raw byte value is not a number of seconds.
    /// </summary>
    public static class AdvertisementDurationHelpers
    {
        /// <summary>
        /// Returns advertisement duration per seconds
        /// </summary>
        public static TimeSpan GetTimeSpan(this AdvertisementDuration adDuration)
        {
            // The two named members are special-cased because their values are 0 and 1; any other
            // value is read as seconds, so TenSeconds (10) gives 10 seconds.
            if (adDuration == AdvertisementDuration.FifteenSeconds)
                return TimeSpan.FromSeconds(15);
            else if (adDuration == AdvertisementDuration.ThirtySeconds)
                return TimeSpan.FromSeconds(30);
            else
                return TimeSpan.FromSeconds((byte)adDuration);
        }

        /// <summary>
        /// The inverse of ToSeconds. Inputs other than 15, 10 and 30 are cast straight to the enum.
        /// An input above 255 wraps when cast to byte, so 256 becomes FifteenSeconds.
        /// </summary>
        public static AdvertisementDuration FromSeconds(int duration)
        {
            if (duration == 15)
                return AdvertisementDuration.FifteenSeconds;

            else if (duration == 10)
                return AdvertisementDuration.TenSeconds;

            else if (duration == 30)
                return AdvertisementDuration.ThirtySeconds;

            else
                return (AdvertisementDuration)((byte)duration);
        }

        /// <summary>
        /// Gives 15, 10 or 30 for the named members; any other value returns its raw byte, so value
        /// 20 gives 20.
        /// </summary>
        public static short ToSeconds(this AdvertisementDuration adDuration)
        {
            if (adDuration ==  AdvertisementDuration.FifteenSeconds)
                return 15;

            if (adDuration ==  AdvertisementDuration.TenSeconds)
                return 10;

            if (adDuration ==  AdvertisementDuration.ThirtySeconds)
                return 30;

            return (byte)adDuration;
        }
    }
}
