// Stands in for Microsoft.Owin's IOwinContext and OwinContext: typed access to an OWIN environment
// dictionary.
using System.Collections.Generic;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        OwinRequest Request { get; }

        OwinResponse Response { get; }

        IDictionary<string, object> Environment { get; }

        /// <summary>The value stored under <paramref name="key"/>, or default(T) when there is none.</summary>
        T Get<T>(string key);

        IOwinContext Set<T>(string key, T value);
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment;
            Request = new OwinRequest(environment);
            Response = new OwinResponse(environment);
        }

        public OwinRequest Request { get; }

        public OwinResponse Response { get; }

        public IDictionary<string, object> Environment { get; }

        public T Get<T>(string key)
            => Environment.TryGetValue(key, out var value) && value != null ? (T)value : default(T);

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }
}
