// Stands in for Microsoft.Owin's request (IOwinRequest/OwinRequest) over the standard OWIN keys
// owin.RequestMethod, owin.RequestScheme, owin.RequestPathBase, owin.RequestPath,
// owin.RequestQueryString, owin.RequestHeaders and owin.RequestBody.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public class OwinRequest
    {
        private readonly IDictionary<string, object> environment;

        public OwinRequest(IDictionary<string, object> environment)
        {
            this.environment = environment;
        }

        public string Method => Get<string>("owin.RequestMethod");

        public PathString Path
        {
            get => new PathString(Get<string>("owin.RequestPath") ?? string.Empty);
            set => environment["owin.RequestPath"] = value.Value;
        }

        public PathString PathBase
        {
            get => new PathString(Get<string>("owin.RequestPathBase") ?? string.Empty);
            set => environment["owin.RequestPathBase"] = value.Value;
        }

        public ReadableStringCollection Query
            => ReadableStringCollection.Parse(Get<string>("owin.RequestQueryString"));

        public HeaderDictionary Headers
            => new HeaderDictionary(Get<IDictionary<string, string[]>>("owin.RequestHeaders"));

        /// <summary>Scheme, Host header, path base, path and query string put back together.</summary>
        public Uri Uri
        {
            get
            {
                var query = Get<string>("owin.RequestQueryString");
                var host = Headers.GetValues("Host")?[0] ?? "localhost";
                return new Uri((Get<string>("owin.RequestScheme") ?? "http") + "://" + host
                    + PathBase.Value + Path.Value + (string.IsNullOrEmpty(query) ? "" : "?" + query));
            }
        }

        /// <summary>Reads the body as an application/x-www-form-urlencoded form.</summary>
        public async Task<ReadableStringCollection> ReadFormAsync()
        {
            // Microsoft.Owin keeps the parsed form in the environment, so later calls return it.
            // Each call here reads the body again instead.
            var body = Get<Stream>("owin.RequestBody");
            if (body == null)
            {
                return ReadableStringCollection.Parse(null);
            }

            using (var reader = new StreamReader(body, Encoding.UTF8, true, 4096, leaveOpen: true))
            {
                return ReadableStringCollection.Parse(await reader.ReadToEndAsync());
            }
        }

        private T Get<T>(string key) => environment.TryGetValue(key, out var value) ? (T)value : default(T);
    }
}
