// Stands in for System.DrawingCore.Imaging.ImageFormat, over SkiaSharp's encoded formats.
using SkiaSharp;

namespace System.DrawingCore.Imaging
{
    public sealed class ImageFormat
    {
        private ImageFormat(SKEncodedImageFormat format)
        {
            Format = format;
        }

        internal SKEncodedImageFormat Format { get; }

        public static ImageFormat Jpeg { get; } = new ImageFormat(SKEncodedImageFormat.Jpeg);
    }
}
