/*
 * Names a display in an inbox entry together with its owner.
 */
namespace RalneLin.Models.Common
{
    public class InboxDisplayModel
    {
        public string Name { get; set; }

        public InboxOwner Owner { get; set; }
    }
}
