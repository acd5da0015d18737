using RalneLin.Models.Common;

namespace RalneLin.Models.Placeholders
{
    /// <summary>
    /// A custom placeholder the server assigns to a display for one duration.
    /// </summary>
    public class PlaceholderViewModel
    {
        /// <summary>
        /// The placeholder's file: its name, its Uri to download it from and its type.
        /// </summary>
        public FileBaseGeneric File { get; set; }
    }
}
