/*
 * Declares an internal NullableAttribute that stores nullable flags as a byte array. The
 * single-byte constructor wraps its value in a one-element array, and the other keeps the given
 * array as it is.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field |
        AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            NullableFlags = new[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }
}
