/*
 * Extension helpers for reading and writing text through an IFile, deleting a FileInfo, and
 * turning an image file into a downscaled JPEG in memory. CompressFileImage decodes the source and
 * passes a bitmap copy to FixedSizeImage. FixedSizeImage either returns that copy unchanged or
 * draws a smaller one and disposes the input. The result is saved into a rewound MemoryStream that
 * the caller then owns.
 */
using FSA;
using System;
using System.DrawingCore;
using System.DrawingCore.Imaging;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace RalneLin.Common
{
    public static class FileHelpers
    {
        public async static Task ReplaceText(this IFile file, string content, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;

            using (var writer = new StreamWriter(file.OpenWrite(false), encoding)) {
                await writer.WriteAsync(content);
            }
        }

        public static string ReadAllText(this IFile file, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;

            // With byte order mark detection on, a BOM at the start of the file decides the
            // encoding. The given encoding, or the UTF-8 default, only applies when there is no
            // BOM.
            using (var reader = new StreamReader(file.OpenRead(), encoding, true)) {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Deletes if exists.
        /// </summary>
        /// <returns><c>true</c>, if if exists was deleted, <c>false</c> otherwise.</returns>
        /// <param name="file">File.</param>
        public static bool DeleteIfExists(this FileInfo file)
        {
            if (file.Exists) {
                file.Delete();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compresses the file image.
        /// </summary>
        /// <returns>The file image.</returns>
        /// <param name="file">File.</param>
        public static MemoryStream CompressFileImage(this IFile file)
        {
            var ms = new MemoryStream();

            // Open a Stream and decode the image
            using (Stream stream = file.OpenRead()) {
                using (Image imageIn = Image.FromStream(stream)) {
                    using (Bitmap bitmap = FixedSizeImage(new Bitmap(imageIn), 1920, 1080)) {
                        bitmap.SetResolution(96, 96);
                        bitmap.Save(ms, ImageFormat.Jpeg);

                        ms.Flush();
                        // Rewinding lets the caller read the JPEG from its start. The MemoryStream
                        // is not disposed here and outlives the using blocks.
                        ms.Seek(0, SeekOrigin.Begin);

                        return ms;
                    }
                }
            }
        }

        private static Bitmap FixedSizeImage(Bitmap image, int maxWidth, int maxHeight)
        {
            if (image.Width <= maxWidth && image.Height <= maxHeight)
                return image;
            // Scaling by the smaller ratio keeps the aspect ratio and fits both limits. For
            // example, 3840x1600 gives ratios 0.5 and 0.675, so 0.5 is used and the result is
            // 1920x800; the int casts truncate.
            double ratioX = (double)maxWidth / image.Width;
            double ratioY = (double)maxHeight / image.Height;
            double ratio = Math.Min(ratioX, ratioY);
            int newWidth = (int)(image.Width * ratio);
            int newHeight = (int)(image.Height * ratio);
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            using (var gr = Graphics.FromImage(newImage)) {
                gr.DrawImage(image, 0, 0, newWidth, newHeight);
            }
            image.Dispose();
            return newImage;
        }
    }
}
