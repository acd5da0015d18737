/*
 * Assigns a set of tag ids to one display.
 */
namespace RalneLin.Models.Displays
{
    public class DisplayTagViewModel
    {
        public int DisplayId { get; set; }

        public int[] TagsIds { get; set; }
    }
}
