/*
 * Signs a URL by computing an HMAC-SHA1 over its ASCII path and query, using a key given in
 * URL-safe base64. The hash, also in URL-safe base64, is appended as a signature parameter.
 */
using System;
using System.Security.Cryptography;

namespace RalneLin.Common
{
    public static class GoogleHelper
    {
        public static string SignGoogleUri(string url, string keyString)
        {
            var encoding = new System.Text.ASCIIEncoding();
            // Maps the URL-safe alphabet back to standard base64 before decoding.
            var key = Convert.FromBase64String(keyString.Replace('-', '+').Replace('_', '/'));
            var uri = new Uri(url);
            var encodedPathAndQueryBytes = encoding.GetBytes(uri.LocalPath + uri.Query);

            var algorithm = new HMACSHA1(key);
            var hash = algorithm.ComputeHash(encodedPathAndQueryBytes);
            var signature = Convert.ToBase64String(hash)
                                   .Replace('+', '-')
                                   .Replace('/', '_');

            return uri.Scheme + "://" + uri.Host + uri.LocalPath + uri.Query + "&signature=" + signature;
        }
    }
}
