/*
 * Holds an app's id, media URL, a custom data string and the time of its last change, as plain
 * properties with no logic.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Apps
{
    public class AppModel
    {
        public int AppId { get; set; }
        public string UrlMedia { get; set; }
        public string DataCustom { get; set; }
        public DateTime LastChangeAt { get; set; }

    }
}
