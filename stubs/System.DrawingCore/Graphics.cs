// Stands in for System.DrawingCore's Graphics, over SkiaSharp.
using System;
using SkiaSharp;

namespace System.DrawingCore
{
    /// <summary>
    /// Draws on a picture.
    /// </summary>
    public class Graphics : IDisposable
    {
        private readonly SKCanvas _canvas;

        private Graphics(SKCanvas canvas)
        {
            _canvas = canvas;
        }

        public static Graphics FromImage(Image image)
        {
            return new Graphics(new SKCanvas(image.Pixels));
        }

        /// <summary>
        /// Draws the whole of <paramref name="image"/> scaled into the given rectangle.
        /// </summary>
        public void DrawImage(Image image, int x, int y, int width, int height)
        {
            using (var source = SKImage.FromBitmap(image.Pixels)) {
                _canvas.DrawImage(source, SKRect.Create(x, y, width, height), new SKSamplingOptions(SKCubicResampler.Mitchell));
            }
        }

        public void Dispose()
        {
            _canvas.Flush();
            _canvas.Dispose();
        }
    }
}
