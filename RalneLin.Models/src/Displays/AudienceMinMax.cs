/*
 * Holds an audience range as Min and Max plus a Qtd value.
 */
namespace RalneLin.Models.Displays
{
    public class AudienceMinMax
    {
        public int Min { get; set; }

        public int Max { get; set; }

        public int Qtd { get; set; }
    }
}
