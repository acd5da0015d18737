/*
 * JSON helpers for HttpClient: one serializes an object with Json.NET and posts it as UTF-8
 * application/json, and the other checks the response's media type before deserializing its body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RalneLin.Agent.Core.Infrastructure
{
    public static class HttpClientExtensions
    {
        public static async Task<HttpResponseMessage> PostAsJsonAsync(
            this HttpClient client,
            string requestUri, object model)
        {
            var serialized = JsonConvert.SerializeObject(model);
            // The content is disposed only after the awaited post completes.
            using (var content = new StringContent(serialized, Encoding.UTF8, "application/json"))
                return await client.PostAsync(requestUri, content);
        }

        public static async Task<T> ReadAsAsync<T>(this HttpContent content) 
        {
            if (content == null)
                return default(T);

            var mediaType = content.Headers?.ContentType?.MediaType;

            // A missing or blank media type is still parsed as JSON, while any other type
            // (compared ignoring case) throws.
            if (!string.IsNullOrWhiteSpace(mediaType) &&
                !"application/json".Equals(mediaType, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("UNKNOWN CONTENT TYPE. USE ONLY application/json");
            }

            return JsonConvert.DeserializeObject<T>(
                await content.ReadAsStringAsync());
        }
    }
}
