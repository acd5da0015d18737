// Stands in for Microsoft.Owin's IReadableStringCollection and IFormCollection: the decoded
// name/value pairs of a query string or of a url-encoded form.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    public class ReadableStringCollection
    {
        private readonly Dictionary<string, List<string>> values;

        private ReadableStringCollection(Dictionary<string, List<string>> values)
        {
            this.values = values;
        }

        /// <summary>The values joined with commas, or null when the name is absent.</summary>
        public string this[string key] => Get(key);

        public string Get(string key)
        {
            var list = GetValues(key);
            return list == null ? null : string.Join(",", list);
        }

        public IList<string> GetValues(string key)
            => values.TryGetValue(key, out var list) ? list : null;

        /// <summary>Parses "a=1&amp;b=x+y" (names case-insensitive, '+' as a space, %XX decoded).</summary>
        internal static ReadableStringCollection Parse(string text)
        {
            var values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (text ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = Decode(equals < 0 ? pair : pair.Substring(0, equals));
                var value = equals < 0 ? string.Empty : Decode(pair.Substring(equals + 1));

                if (!values.TryGetValue(name, out var list))
                {
                    values[name] = list = new List<string>();
                }

                list.Add(value);
            }

            return new ReadableStringCollection(values);
        }

        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));
    }
}
