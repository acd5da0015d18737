/*
 * Day and month revenue totals, each with its own percentage figure.
 */
namespace RalneLin.Models.Finances
{
    public class RevenueInfoViewModel
    {
        public decimal DayRevenue { get; set; }

        public decimal DayRevenuePercent { get; set; }

        
        public decimal MonthRevenue { get; set; }

        public decimal MonthRevenuePercent { get; set; }
    }
}
