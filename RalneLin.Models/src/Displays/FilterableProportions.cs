/*
 * Int enum of aspect ratios; names start with an underscore because identifiers cannot begin with
 * a digit, and _4X3 implicitly takes 5.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Displays
{
    public enum FilterableProportions : int
    {
        [Display(Name = "1:2")]
        _1X2 = 0,

        [Display(Name = "16:9")]
        _16X9 = 1,

        [Display(Name = "9:16")]
        _9X16 = 2,

        [Display(Name = "21:9")]
        _21X9 = 3,

        [Display(Name = "9:21")]
        _9X21 = 4,

        [Display(Name = "4:3")]
        _4X3
    }
}
