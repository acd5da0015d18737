/*
 * Exercises the file and directory extension methods on real temporary folders. Each test makes
 * its own folder, works through FSA file objects or DirectoryInfo, and deletes the folder
 * recursively in a finally block, so a failed assertion leaves nothing behind.
 */
using System.DrawingCore;
using System.DrawingCore.Imaging;
using System.IO;
using System.Threading.Tasks;
using FSA;
using RalneLin.Common;
using Xunit;

namespace RalneLin.Tests.Common
{
    public class FileHelpersTests
    {
        /// <summary>
        /// 3840x1080 is wider than 1920, so both sides are halved to 1920x540 and the ratio is
        /// kept; 800x600 already fits and comes back at the same size.
        /// </summary>
        [Theory]
        [InlineData(3840, 1080, 1920, 540)]
        [InlineData(800, 600, 800, 600)]
        public void CompressFileImageShrinksOnlyPicturesLargerThanFullHD(int width, int height, int expectedWidth, int expectedHeight)
        {
            var dir = Directory.CreateTempSubdirectory();
            try {
                using (var picture = new Bitmap(width, height))
                using (var file = File.Create(Path.Combine(dir.FullName, "in.jpg"))) {
                    picture.Save(file, ImageFormat.Jpeg);
                }

                using (var compressed = new FileSystem().GetDirectory(dir.FullName).GetFile("in.jpg").CompressFileImage()) {
                    // 0xFF 0xD8 opens every JPEG stream, so the result is a JPEG whatever size it
                    // ends up.
                    Assert.Equal(0xFF, compressed.ReadByte());
                    Assert.Equal(0xD8, compressed.ReadByte());
                    // The two reads moved the stream on, and decoding must start from the first
                    // byte.
                    compressed.Position = 0;
                    using (var result = Image.FromStream(compressed)) {
                        Assert.Equal(expectedWidth, result.Width);
                        Assert.Equal(expectedHeight, result.Height);
                    }
                }
            } finally {
                dir.Delete(true);
            }
        }

        [Fact]
        public async Task ReplaceTextOverwritesWhatReadAllTextReads()
        {
            var dir = Directory.CreateTempSubdirectory();
            try {
                var file = new FileSystem().GetDirectory(dir.FullName).GetFile("a.txt");
                // Writing a longer text first shows that the shorter one replaces the whole file
                // instead of leaving the old tail; the non-ASCII characters show the encoding
                // round-trips.
                await file.ReplaceText("a longer first text");
                await file.ReplaceText("ação");
                Assert.Equal("ação", file.ReadAllText());
            } finally {
                dir.Delete(true);
            }
        }

        [Fact]
        public void DirectoryHelpersCreateFindAndMeasure()
        {
            // The random name does not exist yet, so CreateIfNecessary really has to create the
            // folder.
            var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            try {
                Assert.True(dir.CreateIfNecessary().Exists);
                Assert.True(dir.CreateSubdirectory("sub").CreateIfNecessary().Exists);
                File.WriteAllBytes(dir.GetFile("a.bin").FullName, new byte[10]);
                File.WriteAllBytes(dir.GetFile(Path.Combine("sub", "b.bin")).FullName, new byte[5]);

                // 10 bytes at the top plus 5 in sub makes 15, so the size counts subfolders.
                Assert.Equal(15L, dir.GetTotalFolderSize());
                // The first call returns true because a file was removed; the second returns false
                // because nothing is left.
                Assert.True(dir.GetFile("a.bin").DeleteIfExists());
                Assert.False(dir.GetFile("a.bin").DeleteIfExists());
            } finally {
                dir.Delete(true);
            }
        }
    }
}
