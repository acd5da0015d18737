/*
 * Carries the full edit form of a display: identity, owner, language, address and Google place
 * data, platform, publishing flags, hours, audience, size, categories, files, location, loop and
 * placeholder URLs. Two setters normalize their input. GoogleHelper keeps the raw Google JSON and
 * converts it once into a GoogleAddressResult, and DisplayPublicAge rebuilds its list so it holds
 * exactly one entry per PublicAge value. The companion classes below model category trees,
 * checkbox filters, Google geocoding results, time zones and target audience flags. Display
 * attributes pull their labels from the Globalization.Displays.FormDisplayModel resources.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using RalneLin.Models.Common;
using System.Linq;

namespace RalneLin.Models.Displays
{
    public class FormDisplayModel
    {
        #region Expose Properties
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserDisplayName { get; set; }
        public string Name { get; set; }
        public short? LanguageId { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Language), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public string Language { get; set; }
        public string Address { get; set; }
        public int? GroupId { get; set; }
        public string MinifiedAddress { get; set; }
        public string AdditionalInfo { get; set; }
        public string DSSoftware { get; set; }
        public DisplayPlatformType? Type { get; set; }
        public bool IsPublished { get; set; }
        public bool IsReadToPublish { get; set; }
        public string Description { get; set; }
        public byte? Viewability { get; set; }
        public byte WorkingHours { get; set; }
        public short PrintsPerHour { get; set; }
        public int? MainSubCategoryId { get; set; }
        public TimeSpan OpenAt { get; set; }
        public TimeSpan CloseAt { get; set; }
        public decimal ImpactsPerPrint { get; set; }
        public short TimeOfStay { get; set; }
        public IEnumerable<AdvertisementWindowViewModel> Windows { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Categories), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public IEnumerable<SubcategoriesHelper> Categories { get; set; }
        public IEnumerable<SubcategoriesHelper> CategoriesDb { get; set; }

        /// <summary>
        /// The raw Google result and its typed copy are kept in step only through the GoogleHelper
        /// setter; nothing else writes these two fields.
        /// </summary>
        JObject _googleHelper;
        GoogleAddressResult _googleHelperFormatted;
        public JObject GoogleHelper
        {
            get
            {
                return _googleHelper;
            }
            // Stores the JObject and converts it once with ToObject; a null value makes
            // GoogleHelperFormatted null too. Editing the JObject in place later does not refresh
            // the typed copy, because conversion runs only here. A value whose fields can't
            // convert to the target types throws from this setter.
            set
            {
                _googleHelper = value;
                _googleHelperFormatted = value?.ToObject<GoogleAddressResult>();
            }
        }
        /// <summary>
        /// Read-only view of the last conversion; with no setter, Json.NET can fill it only
        /// indirectly, by deserializing GoogleHelper.
        /// </summary>
        public GoogleAddressResult GoogleHelperFormatted => _googleHelperFormatted;
        public FileModel FileOne { get; set; }
        public FileModel FileTwo { get; set; }
        public FileModel FileThree { get; set; }
        public FileModel FileAditional { get; set; }
        public bool NeedsCustomAd { get; set; }
        public Orientations Orientation { get; set; }
        public int ProportionId { get; set; }
        public bool IsBtv { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Proportion), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public string Proportion { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Width), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public short Width { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Height), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public short Height { get; set; }
        public float Rating { get; set; }
        public int QuantityVotesRating { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Size), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public short? Size { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.TargetAudienceClassification), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public TargetAudienceClassificationHelper TargetAudienceClassification { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.AverageAudience), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public int? AverageAudience { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.DisplayType), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public DisplayType? DisplayType { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.ScreensQuantity), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public byte ScreensQuantity { get; set; }
        public string AddressNumber { get; set; }
        public string PlaceId { get; set; }
        public Location Location { get; set; }
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.Loop), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public int Loop { get; set; }
        public string VideoUrl { get; set; }
        public DateTime? LastCommunication { get; set; }
        /// <summary>
        /// Backing field; it stays null until DisplayPublicAge is set, since nothing else
        /// initializes it.
        /// </summary>
        IEnumerable<DisplayPublicAge> displayPublicAge;
        [Display(Name = nameof(Globalization.Displays.FormDisplayModel.DisplayPublicAge), ResourceType = typeof(Globalization.Displays.FormDisplayModel))]
        public IEnumerable<DisplayPublicAge> DisplayPublicAge
        {
            get { return displayPublicAge; }
            // Normalizes input to one entry per PublicAge value, in the order Enum.GetValues
            // returns them, which is sorted by underlying value. An entry is checked when any
            // input item with that age is checked, so duplicates merge and an unchecked duplicate
            // can't clear a checked one; input ages outside the enum are dropped. Example: with
            // ages A, B and C and input [B checked, B unchecked], the stored list is [A false, B
            // true, C false]. A null value throws from Any, and an empty one yields every age
            // unchecked.
            set
            {
                List<DisplayPublicAge> list = new List<DisplayPublicAge>();
                foreach (PublicAge item in Enum.GetValues(typeof(PublicAge)))
                {
                    // Scans the whole input once per enum value, so the cost is the number of ages
                    // times the input length.
                    if (value.Any(x => x.displayPublicAges == item && x.isChecked))
                    {
                        list.Add(new DisplayPublicAge() { displayPublicAges = item, isChecked = true });
                    }
                    else
                    {
                        list.Add(new DisplayPublicAge() { displayPublicAges = item, isChecked = false });
                    }
                }
                displayPublicAge = list;
            }
        }
        public PublicGender Gender { get; set; }

        public Uri CustomPlaceHolder10 { get; set; }
        public Uri CustomPlaceHolder15 { get; set; }
        public Uri CustomPlaceHolder30 { get; set; }
        public bool IsConfigured { get; set; }

        #region ShortList
        /// <summary>
        /// Byte-backed: Horizontal is 0 and Vertical is 1, so a new model defaults to Horizontal.
        /// </summary>
        public enum Orientations : byte
        {
            Horizontal,
            Vertical
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Three independent audience level flags; more than one can be true at once.
    /// </summary>
    public class TargetAudienceClassificationHelper
    {
        public bool High { get; set; }
        public bool Medium { get; set; }
        public bool Low { get; set; }
        /// <summary>
        /// True when at least one of High, Medium or Low is set; all three false means no
        /// classification was chosen.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return High || Medium || Low;
            }
        }
    }

    /// <summary>
    /// A category node whose SubCategories list holds its child items; each item carries its own
    /// LanguageId and CategoryId fields.
    /// </summary>
    public class SubcategoriesHelper
    {
        public int LanguageId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public bool CanLoad { get; set; }
        public IEnumerable<ItemSubcategoriesHelper> SubCategories { get; set; }
    }
    public class ItemSubcategoriesHelper
    {
        public int LanguageId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
    }

    /// <summary>
    /// Checkbox-style rows of an id and name with a Checked flag; SubcategoryViewModel also carries
    /// its parent CategoryId.
    /// </summary>
    public class SubcategoryViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public bool Checked { get; set; }
    }
    public class ProportionFilterHelper
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Checked { get; set; }
    }

    /// <summary>
    /// Mirrors a Google geocoding or place result. The snake_case property names match the JSON
    /// keys, so ToObject in GoogleHelper maps them without attributes.
    /// </summary>
    public class GoogleAddressResult
    {
        public AddressComponent[] address_components { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
        public string[] types { get; set; }
    }

    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public string[] types { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
        public LocationBounds viewport { get; set; }
        public LocationBounds bounds { get; set; }
        public LocationType location_type { get; set; }
    }

    public class LocationBounds
    {
        public double East { get; set; }
        public double North { get; set; }
        public double West { get; set; }
        public double South { get; set; }
    }

    /// <summary>
    /// Equals compares lat and lng with exact double equality; any object that isn't a Location,
    /// null included, gives false.
    /// </summary>
    public class Location
    {
        [Required]
        public double lat { get; set; }
        [Required]
        public double lng { get; set; }
        
        public override bool Equals(object obj)
        {
            if (obj is Location)
            {
                var currentLocation = (Location)obj;
                return currentLocation.lat == this.lat && currentLocation.lng == this.lng;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Time zone result: dstOffset and rawOffset are integer offsets, and the two strings name the
    /// zone.
    /// </summary>
    public class GoogleTimeZone
    {
        public int dstOffset { get; set; }
        public int rawOffset { get; set; }
        public string timeZoneId { get; set; }
        public string timeZoneName { get; set; }
    }

    /// <summary>
    /// Wraps a place lookup response whose single result field deserializes into
    /// GoogleAddressResult.
    /// </summary>
    public class GooglePlaceServerApi
    {
        public GoogleAddressResult result { get; set; }
    }
}
