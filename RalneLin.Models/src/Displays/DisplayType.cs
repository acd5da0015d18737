/*
 * Byte enum of five display kinds, numbered 0 to 4, whose Display attributes look up text under
 * keys named like the members in the Globalization.Displays DisplayType resource class.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Displays
{
    public enum DisplayType : byte
    {
        /// <summary>
        /// The resource type is fully qualified because it shares the simple name DisplayType with
        /// this enum.
        /// </summary>
        [Display(Name = "Billboard", ResourceType = typeof(RalneLin.Models.Globalization.Displays.DisplayType))]
        Billboard = 0,

        [Display(Name = "MenuBoard", ResourceType = typeof(RalneLin.Models.Globalization.Displays.DisplayType))]
        MenuBoard = 1,

        [Display(Name = "Standalone", ResourceType = typeof(RalneLin.Models.Globalization.Displays.DisplayType))]
        Standalone = 2,

        [Display(Name = "InteractiveDisplay", ResourceType = typeof(RalneLin.Models.Globalization.Displays.DisplayType))]
        InteractiveDisplay = 3,

        [Display(Name = "MobileDisplayNetwork", ResourceType = typeof(RalneLin.Models.Globalization.Displays.DisplayType))]
        MobileDisplayNetwork = 4
    }
}
