/*
 * Pairs a PublicAge value with whether it is checked.
 */
namespace RalneLin.Models.Displays
{
    public class DisplayPublicAge
    {
        public PublicAge displayPublicAges { get; set; }

        public bool isChecked { get; set; }
    }
}
