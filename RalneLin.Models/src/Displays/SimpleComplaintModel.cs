/*
 * Carries a complaint about an advertisement on a display, referencing an interaction, with a
 * title and text whose form labels come from a localized resource class.
 */
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Globalization.Displays;

namespace RalneLin.Models.Displays
{
    public class SimpleComplaintModel
    {
        public int AdvertisementId { get; set; }

        public int InteractionId { get; set; }

        public int DisplayId { get; set; }

        [Display(Name = "Title", ResourceType = typeof(Globalization.Displays.SimpleComplaintModel))]
        public string Title { get; set; }

        [Display(Name = "Text", ResourceType = typeof(Globalization.Displays.SimpleComplaintModel))]
        public string Text { get; set; }
    }
}
