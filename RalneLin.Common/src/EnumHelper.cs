using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;

namespace RalneLin.Common
{
    /// <summary>
    /// Help us to get values from <see cref="System.Enum"/>
    /// </summary> 
    public static class EnumHelper
    {
        /// <summary>
        /// Gets the enum values.
        /// </summary> 
        public static Dictionary<T, string> GetEnumValues<T>()
            where T : struct
        {
            // Enum values sharing a number produce duplicate keys and make ToDictionary throw.
            return
                Enum.GetValues(typeof(T))
                    .Cast<T>()
                    .ToDictionary(x => x, x => GetEnumDisplayName(x));
        }

        /// <summary>
        /// Gets a string value for a particular enum value.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            return GetEnumDisplayName(value);
        }

        /// <summary>
        /// GetEnumDisplayName
        /// </summary>
        private static string GetEnumDisplayName(object value)
        {
            // Returns on the first attribute found, so only the first DisplayAttribute is used.
            foreach (var displayAttribute in GetDisplayAttribute(value)) {
                return displayAttribute.GetName();
            }

            // Falls back to the enum member name when there is no DisplayAttribute.
            return (value ?? String.Empty).ToString();
        }

        /// <summary>
        /// Return the <see cref="DisplayAttribute"/> value for the <see cref="Enum"/> type
        /// </summary>
        private static IEnumerable<DisplayAttribute> GetDisplayAttribute(object value)
        {
            if (value == null) {
                return Enumerable.Empty<DisplayAttribute>();
            }

            // Combined flag values give a comma-separated name that matches no field, so GetField
            // returns null and no attributes are found.
            return GetAttributes<DisplayAttribute>(value.GetType().GetField(value.ToString()));
        }

        private static IEnumerable<T> GetAttributes<T>(System.Reflection.FieldInfo field) where T : Attribute
        {
            if (field == null) {
                return Enumerable.Empty<T>();
            }

            return field.GetCustomAttributes(typeof(T), false).Cast<T>();
        }
    }
}
