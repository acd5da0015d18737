/*
 * One day of refer history: the date, an optional refer id and that day's total.
 */
using System;

namespace RalneLin.Models.Common.Master
{
    public class ReferHistoryListViewModel
    {
        public DateTime Date { get; set; }

        public Guid? ReferId { get; set; }

        public int TotalThisDay { get; set; }

    }
}
