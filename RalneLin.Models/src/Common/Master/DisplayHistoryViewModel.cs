/*
 * Pairs a title with an IQueryable of daily display history rows.
 */
using System.Linq;

namespace RalneLin.Models.Common.Master
{
    public class DisplayHistoryViewModel
    {
        public string Title { get; set; }

        public IQueryable<DisplayHistoryListViewModel> DisplayHistoryList { get;set;}


    }
}
