/*
 * Holds AudienceAndDisplays groups in a dictionary keyed by int.
 */
using System.Collections.Generic;

namespace RalneLin.Models.Displays
{
    public class DisplayListforAudience
    {
        public Dictionary<int, AudienceAndDisplays> DisplaysByProportion { get; set; }
    }
}
