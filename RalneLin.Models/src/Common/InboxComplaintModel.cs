/*
 * Extends an inbox entry into a complaint, linking the display and advertisement by id and by
 * summary, plus the prints period and price, a status and the interaction thread.
 */
using System.Collections.Generic;

namespace RalneLin.Models.Common
{
    public class InboxComplaintModel : InboxModel
    {
        public IEnumerable<InboxInteraction> Interactions { get; set; }

        public int DisplayId { get; set; }

        public InboxDisplayModel Display { get; set; }

        public int AdvertisementId { get; set; }

        public InboxAdvertisementModel Advertisement { get; set; }

        public InboxComplaintPrintsModel Prints { get; set; }

        public ComplaintStatus Status { get; set; }
    }
}
