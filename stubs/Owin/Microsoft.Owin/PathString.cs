// Stands in for Microsoft.Owin's PathString: a request path ("/ping"), compared by whole segments
// and ignoring case.
using System;

namespace Microsoft.Owin
{
    public struct PathString
    {
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>True for "/ping" and "/ping/x" against "/ping", false for "/pings".</summary>
        public bool StartsWithSegments(PathString other)
        {
            var value = Value ?? string.Empty;
            var start = other.Value ?? string.Empty;
            return value.StartsWith(start, StringComparison.OrdinalIgnoreCase)
                && (value.Length == start.Length || value[start.Length] == '/');
        }
    }
}
