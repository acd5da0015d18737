/*
 * Pairs a proportion id with its text form.
 */
namespace RalneLin.Models.Displays
{
    public class DisplayProportionViewModel
    {
        public int Id { get; set; }

        public string Proportion { get; set; }
    }
}
