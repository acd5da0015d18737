/*
 * Describes a failed API request by storing its HTTP method, URL and status code as string
 * properties through the base indexer, then reading each back by name; the URL also becomes the
 * message.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace RalneLin.Agent.Core.Exceptions
{
    [Serializable]
    public class RalneLinApiException : RalneLinException
    {
        public RalneLinApiException(string method, string url, short statusCode, Exception innerException) : base(url, innerException)
        {
            this["Method"] = method;
            this["Url"] = url;
            // Invariant culture keeps the stored text independent of the machine's locale, so
            // status 404 is always stored as "404".
            this["StatusCode"] = statusCode.ToString(CultureInfo.InvariantCulture);
        }

        protected RalneLinApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string Url => GetPropertyValue("Url");

        public string Method => GetPropertyValue("Method");

        public string StatusCode => GetPropertyValue("StatusCode");
    }
}
