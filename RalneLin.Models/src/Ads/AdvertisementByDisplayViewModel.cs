/*
 * Describes an ad as scheduled on a display: run dates, flags, an hourly print limit, a schedule
 * string and the creatives to play. The constructor starts Creatives as an empty list, so callers
 * can add to it without a null check. Duration is kept out of JSON by JsonIgnore, so clients see
 * it only as DurationInSec.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalneLin.Models.Ads
{

    public class AdvertisementByDisplayViewModel
    {
        public AdvertisementByDisplayViewModel()
        {
            Creatives = new List<AdvertismentCreativeViewModel>();
        }
        public int AdvertisementId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        [JsonIgnore]
        public Displays.AdvertisementDuration Duration { get; set; }
        /// <summary>
        /// Computed on each read by AdvertisementDurationHelpers.ToSeconds; with no setter,
        /// deserialization leaves it alone.
        /// </summary>
        public int DurationInSec
        {
            get
            {
                return AdvertisementDurationHelpers.ToSeconds(Duration);
            }
        }

        public bool Enabled { get; set; }
        public bool CanPlayOffline { get; set; }
        public short LimitOfPrintsPerHour { get; set; }
        public WhenViewModel When { get; set; }
        public List<AdvertismentCreativeViewModel> Creatives { get; set; }
    }

    public class WhenViewModel
    {
        public string Schedule { get; set; }
    }

    public class AdvertismentCreativeViewModel
    {
        public string ExternalId { get; set; }
        public string Url { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public RalneLin.Models.Common.FileType Type { get; set; }
        
    }
}
