/*
 * Pairs an id with an array of advertisement durations.
 */
using RalneLin.Models.Displays;

namespace RalneLin.Models.Ads
{
    public class DisplayDuration
    {
        public int id { get; set; }

        public AdvertisementDuration[] AdvertisementDuration { get; set; }
    }
}
