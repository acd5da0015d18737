/*
 * Pairs a title with an IQueryable of daily refer history rows.
 */
using System.Linq;

namespace RalneLin.Models.Common.Master
{
    public class ReferHistoryViewModel
    {
        public string Title { get; set; }

        public IQueryable<ReferHistoryListViewModel> ReferHistoryList { get; set; }


    }
}
