/*
 * Computes MD5 and SHA-512 digests with HashLib and renders them as uppercase hex, two characters
 * per byte. The file and stream variants open or take a stream and pass it to GetMD5(Stream). The
 * async wrappers differ in where the work runs, and the base64 helper only reformats an existing
 * digest.
 */
using System.IO;
using System.Linq;
using System.Text;
using HashLib;
using System;
using FSA;
using System.Threading.Tasks;
namespace RalneLin.Common
{
    public static class HashUtil
    {
        public async static Task<string> GetChecksum(this IFile file)
        {
            // Task.Yield returns control to the caller first; the hashing after it still runs
            // synchronously on the resumed context.
            await Task.Yield(); //force async
            using (var stream = file.OpenRead()) {
                return GetMD5(stream);
            }
        }

        public async static Task<string> GetChecksumFromStream(this Stream stream)
        {
            await Task.Yield();

            var hash = GetMD5(stream);

            // The stream is rewound after hashing so the caller can read it again, which needs a
            // seekable stream.
            stream.Seek(0, SeekOrigin.Begin);

            return hash;

        }

        public static Task<string> GetMD5Async(this FileInfo file)
        {
            // These checks run before Task.Run, so a null or missing file throws directly from
            // this call rather than through the returned task.
            if (file == null) {
                throw new ArgumentNullException("file");
            }

            if (!file.Exists) {
                throw new InvalidOperationException("The file must exist!");
            }


            return Task.Run(() => {
                using (var stream = file.OpenRead()) {
                    return GetMD5(stream);
                }
            });



        }
        
        /// <summary>
        /// Gets the SHA-512 hash as hex.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="encoding">Encoding to get bytes from the input</param>
        public static string GetSHA512(string input, Encoding encoding = null)
        {
            var bytes = HashFactory.Crypto.CreateSHA512()
                                   .ComputeString(input, encoding ?? Encoding.UTF8)
                                   .GetBytes();

            // A SHA-512 digest has 64 bytes, hence 128 hex characters.
            StringBuilder sb = new StringBuilder(128);
            foreach (byte theByte in bytes) {
                sb.Append(theByte.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a base64 MD5 hash to hex.
        /// </summary>
        /// <returns>The hex MD5.</returns>
        /// <param name="base64MD5">Base64 MD5.</param>
        public static string GetHEXMD5FromBase64MD5(string base64MD5)
        {
            // Decodes the base64 and writes each byte as two uppercase hex digits; invalid base64
            // throws FormatException.
            return String.Join("", Convert.FromBase64String(base64MD5)
                                .Select(x => x.ToString("X2")));
        }

        /// <summary>
        /// Gets the MD5.
        /// </summary>
        /// <param name="input">Input.</param>
        public static string GetMD5(Stream input)
        {
            var bytes = HashFactory.Crypto.CreateMD5()
                                   .ComputeStream(input)
                                   .GetBytes();

            // An MD5 digest has 16 bytes, so 32 hex characters.
            StringBuilder sb = new StringBuilder(32);
            foreach (byte theByte in bytes) {
                sb.Append(theByte.ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the MD5.
        /// </summary>
        /// <param name="input">Input.</param>
        public static string GetMD5(string input)
        {
            // No encoding is passed here, so HashLib's own default turns the string into bytes.
            var bytes = HashFactory.Crypto.CreateMD5()
                                   .ComputeString(input)
                                   .GetBytes();

            StringBuilder sb = new StringBuilder(32);
            foreach (byte theByte in bytes) {
                sb.Append(theByte.ToString("X2"));
            }

            return sb.ToString();
        }

    }
}
