/*
 * A price range given by decimal Min and Max bounds, with no logic of its own.
 */
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class PriceRangeViewModel
    {
        public decimal Min { get; set; }
        public decimal Max { get; set; }
    }
}
