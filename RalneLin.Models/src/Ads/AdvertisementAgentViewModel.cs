using RalneLin.Models.Common;
using Newtonsoft.Json;
using System;

namespace RalneLin.Models.Ads
{
    /// <summary>
    /// Describes the creative an agent plays on a display. CreativeId is marked JsonIgnore, so it
    /// is never serialized by Newtonsoft.Json and stays null after deserialization.
    /// </summary>
    public class AdvertisementAgentViewModel
    {
        /// <summary>
        /// Corresponds to the current print id for the display
        /// </summary>
        public Guid? PrintId { get; set; }

        /// <summary>
        /// Corresponds to the location uri that the creative is hosted
        /// </summary>
        public Uri FileUri { get; set; }

        /// <summary>
        /// Corresponds to the file type of the creative
        /// </summary>
        public FileType Type { get; set; }

        /// <summary>
        /// Corresponds to the creative checksum
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// Corresponds to the company name associated
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Corresponds to the preferred language for the advertisement
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Corresponds to the advertisement id
        /// </summary>
        public int? AdvertisementId { get; set; }

        /// <summary>
        /// Corresponds to the DFP creative id associated with the current Advertisement
        /// </summary>
        [JsonIgnore]
        public string CreativeId { get; set; }
    }
}
