/*
 * Describes a display for audience listings by id, proportion name, loop and screen count;
 * Audience, ProportionId and Windows carry JsonIgnore, so Newtonsoft.Json omits them when
 * serializing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalneLin.Models.Displays
{
    public class DisplayForAudienceViewModel
    {
        public int DisplayId { get; set; }

        public string ProportionName { get; set; }

        public int DisplayLoop { get; set; }

        [JsonIgnore]
        public int Audience { get; set; }

        [JsonIgnore]
        public int? ProportionId { get; set; }

        [JsonIgnore]
        public IEnumerable<AdvertisementWindowViewModel> Windows { get; set; }
        public byte ScreensQuantity { get; set; }
    }
}
