/*
 * Holds a display group's pricing, hours and print figures, description, member display ids and
 * opening times for admin approval; plain properties with no logic.
 */
using System;

namespace RalneLin.Models.Admin.DisplayApproval.GroupApproval
{
    public class DisplayGroupApprovalViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public decimal PricePerImpact { get; set; }

        public decimal ImpactByPrint { get; set; }

        public byte WorkingHours { get; set; }

        public short PrintsPerHour { get; set; }

        public short TimeOfStay { get; set; }

        public string Description { get; set; }

        public int[] DisplayIds { get; set; }

        /// <summary>
        /// Not nullable here, unlike OpenAt and CloseAt on DisplayApprovalViewModel.
        /// </summary>
        public TimeSpan OpenAt { get; set; }

        public TimeSpan CloseAt { get; set; }
    }
}
