/*
 * Holds the begin and end dates and the price of a complaint's prints.
 */
using System;

namespace RalneLin.Models.Common
{
    public class InboxComplaintPrintsModel
    {
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public decimal Price { get; set; }
    }
}
