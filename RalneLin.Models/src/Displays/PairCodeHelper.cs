/*
 * Carries an optional platform type. StringEnumConverter makes Json.NET write the enum as its
 * member name and read it back from that name, with null left as null.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;
using RalneLin.Models.Placeholders;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace RalneLin.Models.Displays
{
    public class PairCodeHelper
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public DisplayPlatformType? Type { get; set; }
    }
}
