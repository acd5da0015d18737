/*
 * Names an advertisement in an inbox entry together with its owner.
 */
namespace RalneLin.Models.Common
{
    public class InboxAdvertisementModel
    {
        public string Name { get; set; }

        public InboxOwner Owner { get; set; }
    }
}
