/*
 * Extends an inbox interaction with an inbox type value.
 */
namespace RalneLin.Models.Common
{
    public class InboxNewInteraction : InboxInteraction
    {
        public InboxType type { get; set; }
    }
}
