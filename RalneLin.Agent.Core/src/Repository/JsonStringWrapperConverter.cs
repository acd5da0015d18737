/*
 * Maps JsonStringWrapper to and from a bare JSON string token instead of an object.
 */
using System;
using Newtonsoft.Json;

namespace RalneLin.Agent.Core.Repository
{
    /// <summary>
    /// Reads and writes a JsonStringWrapper as a bare JSON string.
    /// </summary>
    public class JsonStringWrapperConverter : JsonConverter<JsonStringWrapper>
    {
        /// <summary>
        /// A JSON null gives a wrapper holding null; a number token becomes its string form.
        /// </summary>
        public override JsonStringWrapper ReadJson(JsonReader reader, Type objectType, JsonStringWrapper existingValue, bool hasExistingValue, JsonSerializer serializer)
            => new JsonStringWrapper(reader.Value?.ToString());

        public override void WriteJson(JsonWriter writer, JsonStringWrapper value, JsonSerializer serializer)
            => writer.WriteValue(value.Value);
    }
}
