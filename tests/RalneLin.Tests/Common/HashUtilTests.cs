/*
 * Checks that every MD5 helper gives the same uppercase hex digest of "abc": from a string, a
 * stream, a file path, an FSA file, and the Base64-to-hex conversion. Also checks that the SHA-512
 * helper gives uppercase hex.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using FSA;
using RalneLin.Common;
using Xunit;

namespace RalneLin.Tests.Common
{
    public class HashUtilTests
    {
        private const string AbcMD5 = "900150983CD24FB0D6963F7D28E17F72";

        [Fact]
        public async Task MD5OfStringStreamAndFileIsUppercaseHex()
        {
            Assert.Equal(AbcMD5, HashUtil.GetMD5("abc"));
            Assert.Equal(AbcMD5, HashUtil.GetMD5(new MemoryStream(Encoding.ASCII.GetBytes("abc"))));
            // The Base64 form of the same 16-byte digest must come out as the hex constant.
            Assert.Equal(AbcMD5, HashUtil.GetHEXMD5FromBase64MD5("kAFQmDzST7DWlj99KOF/cg=="));

            var stream = new MemoryStream(Encoding.ASCII.GetBytes("abc"));
            Assert.Equal(AbcMD5, await stream.GetChecksumFromStream());
            // Hashing the stream must rewind it, so callers can read it again afterwards.
            Assert.Equal(0, stream.Position);

            var dir = Directory.CreateTempSubdirectory();
            try {
                var path = Path.Combine(dir.FullName, "a.txt");
                File.WriteAllText(path, "abc");
                Assert.Equal(AbcMD5, await new FileInfo(path).GetMD5Async());
                // Both file paths hash the bytes on disk, which File.WriteAllText wrote as UTF-8
                // without a byte order mark.
                Assert.Equal(AbcMD5, await new FileSystem().GetDirectory(dir.FullName).GetFile("a.txt").GetChecksum());

                // A missing file fails before any task starts.
                var error = Record.Exception(() => { _ = new FileInfo(path + ".missing").GetMD5Async(); });
                Assert.IsType<InvalidOperationException>(error);
            } finally {
                dir.Delete(true);
            }
        }

        [Fact]
        public void SHA512OfStringIsUppercaseHex()
        {
            Assert.Equal("DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A"
                         + "2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F",
                         HashUtil.GetSHA512("abc"));
        }
    }
}
