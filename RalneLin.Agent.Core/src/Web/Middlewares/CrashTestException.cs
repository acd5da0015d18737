/*
 * Defines a serializable exception carrying only a message, built either from a string or from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace RalneLin.Agent.Core.Web.Middlewares
{
    [Serializable]
    class CrashTestException : Exception
    {
        public CrashTestException(string message) : base(message)
        {
        }

        /// <summary>
        /// Restores the exception state from serialized info.
        /// </summary>
        protected CrashTestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
