/*
 * Pairs a display id with a byte viewability value; no logic.
 */
namespace RalneLin.Models.Admin.DisplayApproval
{
    public class DisplayApprovalComplementViewModel
    {
        public int DisplayId { get; set; }

        public byte Viewability { get; set; }
    }
}
