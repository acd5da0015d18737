/*
 * A tag as an id and a name.
 */
namespace RalneLin.Models.Displays
{
    public class TagViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
