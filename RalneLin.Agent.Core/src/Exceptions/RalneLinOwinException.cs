/*
 * Wraps an error raised while handling an OWIN request, storing the request's method and URL under
 * the same property names the API exception uses.
 */
using System;
using System.Runtime.Serialization;

namespace RalneLin.Agent.Core.Exceptions
{
    [Serializable]
    public class RalneLinOwinException : RalneLinException
    {
        /// <summary>
        /// For a url of /api, the message reads: An error occurred on "/api".
        /// </summary>
        public RalneLinOwinException(string method, string url, Exception innerException) : base("An error occurred on \"" + url + "\"", innerException)
        {
            this["Method"] = method;
            this["Url"] = url;
        }

        protected RalneLinOwinException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string Method => GetPropertyValue("Method");

        public string Url => GetPropertyValue("Url");
    }
}
