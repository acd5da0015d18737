/*
 * Pairs an AverageAudienceDisplay key with an integer value.
 */
namespace RalneLin.Models.Displays
{
    public class AudienceValue
    {
        public AverageAudienceDisplay Key { get; set; }

        public int Value { get; set; }
    }
}
