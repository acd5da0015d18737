// Stands in for System.DrawingCore's Image and Bitmap, over SkiaSharp.
using System;
using System.DrawingCore.Imaging;
using System.IO;
using SkiaSharp;

namespace System.DrawingCore
{
    /// <summary>
    /// A decoded picture held as SkiaSharp pixels.
    /// </summary>
    public abstract class Image : IDisposable
    {
        internal SKBitmap Pixels { get; }

        protected Image(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        /// <summary>
        /// Decodes a picture (JPEG, PNG, GIF, WebP, BMP...) from the stream.
        /// </summary>
        /// <exception cref="ArgumentException">The stream holds no picture that can be decoded.</exception>
        public static Image FromStream(Stream stream)
        {
            var pixels = SKBitmap.Decode(stream);
            if (pixels == null) {
                throw new ArgumentException("The stream holds no picture that can be decoded.", nameof(stream));
            }

            return new Bitmap(pixels);
        }

        public void Dispose()
        {
            Pixels.Dispose();
        }
    }

    /// <summary>
    /// A picture that can be drawn on and saved.
    /// </summary>
    public class Bitmap : Image
    {
        private float _dpiX = 96;
        private float _dpiY = 96;

        internal Bitmap(SKBitmap pixels)
            : base(pixels)
        {
        }

        /// <summary>
        /// A copy of the given picture.
        /// </summary>
        public Bitmap(Image original)
            : base(original.Pixels.Copy())
        {
        }

        /// <summary>
        /// A transparent picture of the given size.
        /// </summary>
        public Bitmap(int width, int height)
            : base(new SKBitmap(width, height))
        {
            Pixels.Erase(SKColors.Transparent);
        }

        public void SetResolution(float xDpi, float yDpi)
        {
            _dpiX = xDpi;
            _dpiY = yDpi;
        }

        /// <summary>
        /// Encodes the picture into the stream. A JPEG is written at quality 75 and carries the
        /// resolution in its JFIF header.
        /// </summary>
        public void Save(Stream stream, ImageFormat format)
        {
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format.Format, 75)) {
                var bytes = data.ToArray();
                // JFIF APP0: "JFIF\0" at 6, density units at 13 (1 = dots per inch), then X and Y
                // density as big-endian 16-bit numbers.
                if (bytes.Length > 17 && bytes[6] == 'J' && bytes[7] == 'F' && bytes[8] == 'I' && bytes[9] == 'F') {
                    bytes[13] = 1;
                    bytes[14] = (byte)((int)_dpiX >> 8);
                    bytes[15] = (byte)_dpiX;
                    bytes[16] = (byte)((int)_dpiY >> 8);
                    bytes[17] = (byte)_dpiY;
                }

                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
