/*
 * Byte values are codes, not seconds: FifteenSeconds is 0, ThirtySeconds 1, TenSeconds 10.
 */
namespace RalneLin.Models.Displays
{
    public enum AdvertisementDuration : byte
    {
        FifteenSeconds = 0,

        ThirtySeconds = 1,

        TenSeconds = 10
    }
}
