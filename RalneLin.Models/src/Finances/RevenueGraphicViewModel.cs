/*
 * One dated revenue point for a chart.
 */
using System;

namespace RalneLin.Models.Finances
{
    public class RevenueGraphicViewModel
    {
        public DateTime Date { get; set; }

        public decimal Value { get; set; }
    }
}
