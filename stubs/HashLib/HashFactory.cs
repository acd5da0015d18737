// Stands in for HashLib's HashFactory.Crypto (MD5 and SHA-512), over System.Security.Cryptography.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace HashLib
{
    public static class HashFactory
    {
        public static class Crypto
        {
            public static IHash CreateMD5()
            {
                return new Hash(MD5.Create);
            }

            public static IHash CreateSHA512()
            {
                return new Hash(SHA512.Create);
            }
        }
    }

    public interface IHash
    {
        HashResult ComputeStream(Stream stream);

        /// <summary>
        /// Hashes the string's UTF-8 bytes.
        /// </summary>
        HashResult ComputeString(string value);

        HashResult ComputeString(string value, Encoding encoding);
    }

    public class HashResult
    {
        private readonly byte[] _bytes;

        public HashResult(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] GetBytes()
        {
            return _bytes;
        }
    }

    class Hash : IHash
    {
        private readonly Func<HashAlgorithm> _create;

        public Hash(Func<HashAlgorithm> create)
        {
            _create = create;
        }

        public HashResult ComputeStream(Stream stream)
        {
            using (var algorithm = _create()) {
                return new HashResult(algorithm.ComputeHash(stream));
            }
        }

        public HashResult ComputeString(string value)
        {
            return ComputeString(value, Encoding.UTF8);
        }

        public HashResult ComputeString(string value, Encoding encoding)
        {
            using (var algorithm = _create()) {
                return new HashResult(algorithm.ComputeHash(encoding.GetBytes(value)));
            }
        }
    }
}
