/*
 * Identifies the user behind an interaction by id, name and admin flag.
 */
namespace RalneLin.Models.Common
{
    public class InboxUser
    {
        public int id { get; set; }

        public string Name { get; set; }

        public bool isAdmin { get; set; }
    }
}
