/*
 * Wraps a single string whose JSON form is handled by JsonStringWrapperConverter.
 */
using Newtonsoft.Json;

namespace RalneLin.Agent.Core.Repository
{
    [JsonConverter(typeof(JsonStringWrapperConverter))]
    public readonly struct JsonStringWrapper
    {
        public JsonStringWrapper(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
