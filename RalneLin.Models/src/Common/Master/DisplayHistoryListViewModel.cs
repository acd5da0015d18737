/*
 * One day of display history: the date, that day's total and a publication flag.
 */
using System;

namespace RalneLin.Models.Common.Master
{
    public class DisplayHistoryListViewModel
    {
        public DateTime Date { get; set; }

        public int TotalInThisDay { get; set; }

        public bool IsPublished { get; set; }
    }
}
