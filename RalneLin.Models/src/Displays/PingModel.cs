/*
 * Carries a device ping: a raw JSON object of device info and print logs keyed by
 * AdvertisementDuration, so each duration maps to at most one PrintLog.
 */
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using RalneLin.Models.Common;
using RalneLin.Models.Placeholders;

namespace RalneLin.Models.Displays
{
    public class PingModel
    {
        /// <summary>
        /// Usado na seção: RalneLin.Admin/Transparency
        /// </summary>
        public JObject DeviceInfo { get; set; }
        public IDictionary<AdvertisementDuration, PrintLog> PrintLogs { get; set; }
    }
}
