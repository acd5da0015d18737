/*
 * Amount to refund for a complaint, with the display and advertisement it concerns.
 */
namespace RalneLin.Models.Finances
{
    public class RefundModel
    {
        public int ComplaintId { get; set; }

        public int DisplayId { get; set; }
        
        public int AdvertisementId { get; set; }

        public decimal RefundValue { get; set; }
    }
}
