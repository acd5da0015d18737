/*
 * Gathers what an admin sees when approving a display: owner, location, screen specs, categories,
 * ad windows and duration, audience and rating figures, print figures, opening hours, files and
 * its group. Apart from the constructor default and one computed property, it only stores values.
 */
using RalneLin.Models.Ads;
using RalneLin.Models.Admin.DisplayApproval.GroupApproval;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using System;
using System.Collections.Generic;

namespace RalneLin.Models.Admin
{
    public class DisplayApprovalViewModel
    {
        /// <summary>
        /// Sets Viewability to 70 before any object initializer runs, so an initializer or
        /// deserializer that assigns Viewability overrides it, while a caller that never assigns it
        /// keeps 70.
        /// </summary>
        public DisplayApprovalViewModel()
        {
            Viewability = 70;
        }

        public int DisplayId { get; set; }

        public string DisplayName { get; set; }

        public string UserDisplayName { get; set; }

        public int? UserId { get; set; }

        public string ActionDescription { get; set; }

        public string Description { get; set; }

        public IEnumerable<string> UserEmails { get; set; }

        public string Address { get; set; }

        public Orientation Orientation { get; set; }

        public string Proportion { get; set; }

        public byte ScreensQuantity { get; set; }

        public string Software { get; set; }

        public short? Size { get; set; }

        public DisplayType? DisplayType { get; set; }

        public short Width { get; set; }

        public short Height { get; set; }

        public IEnumerable<string> Categories { get; set; }

        public IEnumerable<string> Subcategories { get; set; }

        public bool NeedsCustomAd { get; set; }

        public IEnumerable<AdvertisementWindowViewModel> Windows { get; set; }

        public AdvertisementDuration Duration { get; set; }

        /// <summary>
        /// Recomputed on each read from Duration via GetTimeSpan: FifteenSeconds (0) gives 15,
        /// ThirtySeconds (1) gives 30, and TenSeconds (10) falls through to the byte cast and gives
        /// 10.
        /// </summary>
        public int totalSecondsDuration => (int)Duration.GetTimeSpan().TotalSeconds;

        public int PendingActions { get; set; }

        public bool IsPublished { get; set; }

        public bool IsUpdatedVersion { get; set; }

        public string VideoUrl { get; set; }

        public float Rating { get; set; }

        public int? AverageAudience { get; set; }

        public int QuantityVotesRating { get; set; }

        public int Loop { get; set; }

        public IEnumerable<PublicAge> PublicAge { get; set; }

        public PublicGender Gender { get; set; }

        /// <summary>
        /// Nullable, so callers may clear the constructor's default of 70.
        /// </summary>
        public byte? Viewability { get; set; }

        public byte WorkingHours { get; set; }

        public short PrintsPerHour { get; set; }

        public short TimeOfStay { get; set; }

        public decimal ImpactPerPrint { get; set; }

        /// <summary>
        /// Nullable, unlike OpenAt and CloseAt on DisplayGroupApprovalViewModel.
        /// </summary>
        public TimeSpan? OpenAt { get; set; }

        public TimeSpan? CloseAt { get; set; }

        public IEnumerable<FileModel> Files { get; set; }

        public DisplayGroupApprovalViewModel DisplayGroup { get; set; }
    }
}
