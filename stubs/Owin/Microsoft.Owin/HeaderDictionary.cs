// Stands in for Microsoft.Owin's IHeaderDictionary/HeaderDictionary over an OWIN header
// dictionary (IDictionary<string, string[]>).
using System.Collections.Generic;

namespace Microsoft.Owin
{
    public class HeaderDictionary
    {
        private readonly IDictionary<string, string[]> headers;

        public HeaderDictionary(IDictionary<string, string[]> headers)
        {
            this.headers = headers;
        }

        /// <summary>The values of the header, or null when it is absent.</summary>
        public IList<string> GetValues(string key)
            => headers != null && headers.TryGetValue(key, out var values) ? values : null;

        /// <summary>Replaces the header; a null value removes it.</summary>
        public void Set(string key, string value)
        {
            if (value == null)
            {
                headers.Remove(key);
            }
            else
            {
                headers[key] = new[] { value };
            }
        }
    }
}
