using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Displays
{
    /// <summary>
    /// Corresponds to the player type that renders the display's content
    /// </summary>
    public enum DisplayPlatformType : byte
    {
        /// <summary>
        /// Corresponds to .net desktop applications
        /// </summary>
        Windows = 0,

        /// <summary>
        /// Corresponds to android applications
        /// </summary>
        Android = 1,

        /// <summary>
        /// Corresponds to Brazilian tv web app
        /// </summary>
        BTV = 2,

        /// <summary>
        /// Corresponds to all the brands of RalneLin Signage application
        /// </summary>
        RalneLinSignage = 3,

        /// <summary>
        /// Values are explicit so that stored platform types keep their meaning.
        /// </summary>
        RalneLinTvPlayer = 4,

        RalneLinSignageLite = 5
    }
}
