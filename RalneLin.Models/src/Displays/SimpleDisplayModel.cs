/*
 * A lighter display model with name, loop, ad windows, orientation, addresses and viewability. It
 * uses the same GoogleHelper pattern as FormDisplayModel: setting the raw JObject also converts it
 * once into a typed GoogleAddressResult. Its Google result, geometry, location, time zone and
 * place types are nested copies, so they are distinct from the top-level types of the same names
 * in this namespace and can't be assigned to them. The nullable Loop and IsBtv keep a missing
 * value apart from 0 or false.
 */
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class SimpleDisplayModel
    {
        public string Name { get; set; }

        public int? Loop { get; set; }
        public AdvertisementWindowViewModel[] AdvertisementWindows { get; set; }

        public bool? IsBtv { get; set; }

        public Orientations Orientation { get; set; }
        public string Address { get; set; }
        public string MinifiedAddress { get; set; }
        public byte? Viewability { get; set; }
        JObject _googleHelper;
        GoogleAddressResult _googleHelperFormatted;
        public JObject GoogleHelper
        {
            get
            {
                return _googleHelper;
            }
            // Null clears both fields. Conversion runs only here, so in-place edits to the JObject
            // don't reach GoogleHelperFormatted.
            set
            {
                _googleHelper = value;
                _googleHelperFormatted = value?.ToObject<GoogleAddressResult>();
            }
        }
        public GoogleAddressResult GoogleHelperFormatted => _googleHelperFormatted;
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
            /// <summary>
            /// Refers to the nested LocationType enum below; Json.NET's default enum handling reads
            /// string values such as ROOFTOP by member name.
            /// </summary>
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
        /// Unlike the top-level Location, lat and lng carry no Required attribute; Equals makes the
        /// same exact comparison of both values.
        /// </summary>
        public class Location
        {
            public double lat { get; set; }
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

        public class GoogleTimeZone
        {
            public int dstOffset { get; set; }
            public int rawOffset { get; set; }
            public string timeZoneId { get; set; }
            public string timeZoneName { get; set; }
        }

        public class GooglePlaceServerApi
        {
            public GoogleAddressResult result { get; set; }
        }

        #region Shortlist
        public enum LocationType
        {
            APPROXIMATE,
            GEOMETRIC_CENTER,
            RANGE_INTERPOLATED,
            ROOFTOP
        }
        /// <summary>
        /// Byte-backed like FormDisplayModel.Orientations, with Horizontal 0 and Vertical 1, but
        /// the two enums are separate types.
        /// </summary>
        public enum Orientations : byte
        {
            Horizontal,
            Vertical
        }
        #endregion
    }
}
