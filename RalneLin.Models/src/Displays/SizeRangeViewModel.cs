/*
 * A size range with a visibility flag and short Start and End bounds, with no logic of its own.
 */
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class SizeRangeViewModel
    {
        public bool ShowSizeRange { get; set; }
        public short Start { get; set; }
        public short End { get; set; }
    }
}
