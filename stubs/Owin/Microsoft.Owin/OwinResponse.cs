// Stands in for Microsoft.Owin's response (IOwinResponse/OwinResponse) over the standard OWIN keys
// owin.ResponseStatusCode, owin.ResponseHeaders and owin.ResponseBody.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public class OwinResponse
    {
        private readonly IDictionary<string, object> environment;

        public OwinResponse(IDictionary<string, object> environment)
        {
            this.environment = environment;
        }

        /// <summary>200 until something sets it.</summary>
        public int StatusCode
        {
            get => environment.TryGetValue("owin.ResponseStatusCode", out var value) ? (int)value : 200;
            set => environment["owin.ResponseStatusCode"] = value;
        }

        public HeaderDictionary Headers
            => new HeaderDictionary((IDictionary<string, string[]>)environment["owin.ResponseHeaders"]);

        /// <summary>
        /// ContentType and ContentLength can only be set here. Microsoft.Owin's response can also
        /// read them back.
        /// </summary>
        public string ContentType
        {
            set => Headers.Set("Content-Type", value);
        }

        public long? ContentLength
        {
            set => Headers.Set("Content-Length", value?.ToString(CultureInfo.InvariantCulture));
        }

        public Stream Body => (Stream)environment["owin.ResponseBody"];

        public Task WriteAsync(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return Body.WriteAsync(bytes, 0, bytes.Length);
        }

        public void Write(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            Body.Write(bytes, 0, bytes.Length);
        }
    }
}
