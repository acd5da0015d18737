/*
 * One print log entry: the ad duration, template type, a version string and the time as a
 * DateTime; PingModel keys these entries by duration.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class PrintLog
    {
        public AdvertisementDuration Duration { get; set; }
        public TemplateType Type { get; set; }
        public string Version { get; set; }
        public DateTime DateTime { get; set; }
    }
}
