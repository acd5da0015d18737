/*
 * Pairs a title with a string id for a refer entry.
 */
namespace RalneLin.Models.Common
{
    public class ReferViewModel
    {
        public string Title { get; set; }

        public string Id { get; set; }
    }
}
