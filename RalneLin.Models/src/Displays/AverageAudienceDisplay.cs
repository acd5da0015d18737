/*
 * Byte enum of six audience size bands, numbered 0 to 5, each labelled through a key of the same
 * name in the Globalization.Displays AverageAudienceDisplay resource class.
 */
using System.ComponentModel.DataAnnotations;


namespace RalneLin.Models.Displays
{
    public enum AverageAudienceDisplay: byte
    {
        /// <summary>
        /// Keys must match resource property names exactly, so the member name LessThat1000 and its
        /// key have to change together.
        /// </summary>
        [Display(Name = "LessThat1000", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        LessThat1000 = 0,

        [Display(Name = "OneToFiveK", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        OneToFiveK = 1,

        [Display(Name = "FiveToTenK", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        FiveToTenK = 2,

        [Display(Name = "TenToFiftyK", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        TenToFiftyK = 3,

        [Display(Name = "FiftyToOneMillion", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        FiftyToOneMillion = 4,

        [Display(Name = "MoreThanOneMillion", ResourceType = typeof(RalneLin.Models.Globalization.Displays.AverageAudienceDisplay))]
        MoreThanOneMillion = 5
    }
}
