/*
 * Describes a display for listings and detail pages: owner, name, addresses, categories, photos,
 * ad windows, duration, proportion, language, rating and screen count. Nested types describe an ad
 * as seen on a display, with its status, price, budgets, coupon, owner and accusation, plus
 * byte-sized and int enums for accusation types and ad statuses. Both totalSecondsDuration and
 * Advertisement.DurationDisplay derive seconds from Duration through
 * AdvertisementDurationHelpers.GetTimeSpan on each read. IsVerified is left out of JSON when
 * false.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using RalneLin.Models.Common;
using RalneLin.Models.Placeholders;
using Newtonsoft.Json;
using RalneLin.Models.Admin;

namespace RalneLin.Models.Displays
{
    public class DisplayModel
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserDisplayName { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string MinifiedAddress { get; set; }
        public IEnumerable<string> Categories { get; set; }

        public IEnumerable<FileModel> Photos { get; set; }
        public FileModel OwnerPicture { get; set; }
        public FileModel FileAditional { get; set; }
        public bool NeedsCustomAd { get; set; }

        public IEnumerable<AdvertisementWindowViewModel> Windows { get; set; }

        public AdvertisementDuration Duration { get; set; }
        /// <summary>
        /// Read-only and computed on every get: GetTimeSpan turns Duration into a TimeSpan, and
        /// this returns that span's Seconds property. With no setter, deserializers skip it.
        /// </summary>
        public int totalSecondsDuration
        {
            get
            {
                return AdvertisementDurationHelpers.GetTimeSpan(Duration).Seconds;
            }
        }
        public short LanguageId { get; set; }
        public int ProportionId { get; set; }
        public string Proportion { get; set; }
        /// <summary>
        /// Obsolete with the error flag set to true, so any code that reads or writes this property
        /// fails to compile.
        /// </summary>
        [Obsolete("todo: remover depois da versão 1.31",true)]
        public int PendingActions { get; set; }
        public string Orientation { get; set; }
        public string Language { get; set; }
        public bool hasPrints { get; set; }
        public bool IsPublished { get; set; }
        public float Rating { get; set; }
        public int QuantityVotesRating { get; set; }
        public byte ScreensQuantity { get; set; }
        /// <summary>
        /// Ignored at its default, so false is not written to JSON and clients see the flag only
        /// when it is true.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsVerified { get; set; }
        public byte? AdOwnerIsScreenOwnerCustomFee { get; set; }
        #region Shortlist
        /// <summary>
        /// An ad as listed for one display, with approval status, price, schedule, budgets,
        /// discount, coupon and owner; DurationDisplay derives its seconds the same way as
        /// totalSecondsDuration.
        /// </summary>
        public class Advertisement
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public AdvertisementDisplayStatus Status { get; set; }
            public decimal Price { get; set; }
            public AdvertisementDuration Duration { get; set; }
            public int DurationDisplay {
                get
                {
                    return AdvertisementDurationHelpers.GetTimeSpan(Duration).Seconds;
                }
            }
            public Accusation Accusation { get; set; }
            public FileModel File { get; set; }
            public FileModel FileAditional { get; set; }
            public Owner Owner { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public string AdSchedules { get; set; }
            public bool isBtv { get; set; }
            public CouponViewModel Coupon { get; set; }
            public decimal? DiscountValue { get; set; }
            public bool? IsMyRalnelin { get; set; }
            public decimal Budget { get; set; }
            public decimal DailyBudget { get; set; }
            public decimal? Bidding { get; set; }
            public byte CashbackRate { get; set; }
            public string ExternalProviderTokenId { get; set; }
        }

        public class Owner
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Company { get; set; }
        }
        /// <summary>
        /// Reports one accusation: its type, the ad id and a free-text motive.
        /// </summary>
        public class Accusation
        {
            public AccusationType type { get; set; }
            public int idAdvertisement { get; set; }
            public string Motive { get; set; }
        }
        /// <summary>
        /// Stored as a byte, with values from 0 for NotInterested to 6 for Other in declaration
        /// order, so reordering or inserting members changes the stored numbers.
        /// </summary>
        public enum AccusationType : byte
        {
            NotInterested,
            ViolentContent,
            ChildAbuse,
            HatefulContent,
            SpamOrMisleadingContent,
            CopyrightInfringement,
            Other
        }

        /// <summary>
        /// Default int values run from 0 for PendingApproval to 4 for ComplaintByAdvertiser in
        /// declaration order; inserting a member shifts every later value.
        /// </summary>
        public enum AdvertisementDisplayStatus
        {
            PendingApproval,
            Approved,
            Rejected,
            DisplayValueChanged,
            ComplaintByAdvertiser
        }
        #endregion
    }
}
