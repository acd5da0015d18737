/*
 * A byte rating Value tied to an advertisement id, with its own Id.
 */
namespace RalneLin.Models.Displays
{
    public class DisplayRatingViewModel
    {
        public int Id { get; set; }

        public int advertisementId { get; set; }

        public byte Value { get; set; }
    }
}
