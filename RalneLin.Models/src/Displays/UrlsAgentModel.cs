/*
 * Holds three URL strings, one for each numeric suffix 10, 15 and 30, as plain settable
 * properties.
 */
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class UrlsAgentModel
    {
        public string Url15 { get; set; }
        public string Url30 { get; set; }
        public string Url10 { get; set; }
    }
}
