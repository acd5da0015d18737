/*
 * Defines two enums: InboxType, an int enum splitting inbox items into complaints and accusations,
 * and AccusationType, a byte enum of accusation reasons from 0 to 7 whose Display attributes look
 * their text up in the Globalization.Common AccusationType resource class.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Common
{
    public enum InboxType : int
    {
        /// <summary>
        /// Corresponds to a general complaint
        /// </summary>
        Complaints = 0,

        /// <summary>
        /// Corresponds to a general accusation
        /// </summary>
        Accusation = 1
    }

    /// <summary>
    /// PaymentRequest.Accusation turns a value of this enum into text through GetDisplayName.
    /// </summary>
    public enum AccusationType : byte
    {
        /// <summary>
        /// Keys equal member names; the resource class is fully qualified because it shares this
        /// enum's simple name.
        /// </summary>
        [Display(Name = "NotInterested", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        NotInterested = 0,

        [Display(Name = "ViolentContent", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        ViolentContent = 1,

        [Display(Name = "ChildAbuse", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        ChildAbuse = 2,

        [Display(Name = "HatefulContent", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        HatefulContent = 3,

        [Display(Name = "SpamOrMisleadingContent", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        SpamOrMisleadingContent = 4,

        [Display(Name = "CopyrightInfringement", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        CopyrightInfringement = 5,

        [Display(Name = "Other", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        Other = 6,

        [Display(Name = "LowBudgetInfringement", ResourceType = typeof(RalneLin.Models.Globalization.Common.AccusationType))]
        LowBudgetInfringement = 7
    }
}
