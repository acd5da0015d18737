/*
 * Identifies the owner of an inbox item by id and name.
 */
namespace RalneLin.Models.Common
{
    public class InboxOwner
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
