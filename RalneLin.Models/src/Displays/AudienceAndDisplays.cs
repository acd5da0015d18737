/*
 * Groups display ids with their audience range, name, average prices for ten, fifteen and thirty
 * second windows, average loop and screen count. ListAudience and ProportionId carry JsonIgnore,
 * so Newtonsoft.Json leaves them out of serialized output.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalneLin.Models.Displays
{
    public class AudienceAndDisplays
    {
        [JsonIgnore]
        public IEnumerable<int> ListAudience { get; set; }

        public IEnumerable<int> Displays { get; set; }

        [JsonIgnore]
        public int ProportionId { get; set; }

        public AudienceMinMax Audience { get; set; }

        public string Name { get; set; }

        public decimal TenSecondsAvgPrice { get; set; }

        public decimal FifteenSecondsAvgPrice { get; set; }

        public decimal ThirtySecondsAvgPrice { get; set; }

        public double AverageLoop { get; set; }

        public int ScreensQuantity { get; set; }
    }
}
