/*
 * Lists the display ids to deny together with one shared action description.
 */
using System.Collections.Generic;

namespace RalneLin.Models.Admin.DisplayApproval
{
    public class DisplayDenyViewModel
    {
        public List<int> Ids { get; set; }

        public string ActionDescription { get; set; }
    }
}
