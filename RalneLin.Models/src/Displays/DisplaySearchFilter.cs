/*
 * Collects display search criteria: free text, network, prices, audience, categories, languages,
 * ratings, sizes, proportions, target audiences, ages, gender, orientation, ordering, ownership,
 * picture and verification flags, and a geographic box. Each array criterion has a Has* property
 * that is true only when the array is non-null and has at least one element, so a caller tests one
 * flag instead of both conditions. The constructor sets Duration to fifteen seconds before any
 * other assignment.
 */
using RalneLin.Models.Ads;
using System.Linq;

namespace RalneLin.Models.Displays
{
    public class DisplaySearchFilter
    {
        public DisplaySearchFilter()
        {
            // Fifteen seconds stays in place unless model binding or a caller assigns another
            // duration.
            this.Duration = AdvertisementDuration.FifteenSeconds;
        }

        /// <summary>
        /// Duration is required by the input form and by the IIndexDisplayService
        /// to filter displays based on it.
        /// </summary>
        public AdvertisementDuration Duration { get; set; }

        public string Q { get; set; }

        public PageOptions PageOptions { get; set; }

        public string Network { get; set; }

        public decimal? Price { get; set; }

        public decimal? PriceMin { get; set; }

        public decimal? PriceMax { get; set; }

        public byte? AverageAudience { get; set; }

        public byte? DisplayTypes { get; set; }

        /// <summary>
        /// Categories, Subcategories, Languages, Ratings, Proportions, TargetAudience and PublicAge
        /// are arrays that the Has* properties below test for presence.
        /// </summary>
        public int[] Categories { get; set; }

        public int[] Subcategories { get; set; }
        
        /// <summary>
        /// We won't use placeid anymore, we'll use geo locators
        /// </summary>
        [System.Obsolete("We won't use placeid anymore. Now we'll use coordinates")]
        public System.Collections.Generic.IEnumerable<long> PlaceId { get; set; }

        public int? SizeFrom { get; set; }

        public int? SizeTo { get; set; }

        public short[] Languages { get; set; }

        public short[] Ratings { get; set; }

        public int[] Proportions { get; set; }

        public TargetAudiences[] TargetAudience { get; set; }

        public Orientation? Orientation { get; set; }

        public DisplayOrderBy? OrderBy { get; set; }

        public bool? Mine { get; set; }

        public bool? HasPicture { get; set; }

        public bool? HasScreenVerified { get; set; }

        public PublicAge[] PublicAge { get; set; }

        public PublicGender Gender { get; set; }
        
        public bool MustHaveProportion { get; set; }

        public bool HasCategories
        {
            get
            {
                // Null and an empty array both yield false; the null check must come first because
                // Any on a null array throws, and && stops before reaching it.
                return this.Categories != null && this.Categories.Any();
            }
        }

        public bool HasSubcategories
        {
            get
            {
                return this.Subcategories != null && this.Subcategories.Any();
            }
        }

        public bool HasLanguages
        {
            get
            {
                return this.Languages != null && this.Languages.Any();
            }
        }

        public bool HasRatings
        {
            get
            {
                return this.Ratings != null && this.Ratings.Any();
            }
        }
         
        public bool HasTargets
        {
            get
            {
                return this.TargetAudience != null && this.TargetAudience.Any();
            }
        }

        public bool HasProportions
        {
            get
            {
                return this.Proportions != null && this.Proportions.Any();
            }
        }

        public bool HasAge
        {
            get
            {
                return this.PublicAge != null && this.PublicAge.Any();
            }
        }

        /// <summary>
        /// The box is stored as four arrays rather than single values; HasBounds below requires
        /// every one of them to hold at least one element.
        /// </summary>
        public double[] North { get;set; }
        public double[] South { get;set; }
        public double[] East { get; set; }
        public double[] West { get;set; }
        
        public bool? NeedsCustomAd { get;set; }
        public bool HasBounds
        {
            get
            {
                // All four sides must be non-null and non-empty; with West null, for example,
                // HasBounds is false even when North, South and East are set.
                return this.North != null && this.North.Any() &&
                       this.South != null && this.South.Any() &&
                       this.East != null &&
                       this.East.Any() && this.West != null && this.West.Any();
            }
        }
    }
}
