/*
 * Summarizes one ad for a display listing: identity and group name, last approved and current
 * price as decimals, a motive text, category names, photos, a shortened address and the ad's
 * duration.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using RalneLin.Models.Common;

namespace RalneLin.Models.Ads
{
    public class AdvertisementDisplayModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
        public decimal LastApproved { get; set; }
        public decimal CurrentPrice { get; set; }
        public string Motive { get; set; }
        public IEnumerable<string> Categories { get; set; }
        public IEnumerable<FileModel> Photos { get; set; }
        public string MinifiedAddress { get; set; }
        public Displays.AdvertisementDuration Duration { get; set; }
    }
}
