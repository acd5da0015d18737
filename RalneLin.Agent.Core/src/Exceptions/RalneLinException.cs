using System;
using System.Runtime.Serialization;

namespace RalneLin.Agent.Core.Exceptions
{
    /// <summary>
    /// Base of the agent's exceptions. Named properties are kept in Data under the key
    /// "{type name}_{property}".
    /// </summary>
    [Serializable]
    public class RalneLinException : Exception
    {
        public RalneLinException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected RalneLinException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected string this[string name]
        {
            get => GetPropertyValue(name);
            set => Data[GetKey(name)] = value;
        }

        public string GetPropertyValue(string name) => Data[GetKey(name)] as string;

        private string GetKey(string name) => GetType().Name + "_" + name;
    }
}
