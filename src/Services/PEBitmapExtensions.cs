using System;
using System.IO;
using SkiaSharp;

namespace picEditor.Services
{
    public static class PEBitmapExtensions
    {
        /// <summary>
        /// Decodes the picture read from stream, and disposes the stream.
        /// </summary>
        public static SKBitmap LoadBitmapResourceStream(Type type, Stream stream)
        {
            using (stream)
            {
                return SKBitmap.Decode(stream);
            }
        }

        public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest, PEBitmapStretch stretch)
        {
            canvas.DrawBitmap(bitmap, PEFitRect(bitmap, dest));
        }

        /// <summary>
        /// The rectangle a Uniform bitmap takes in dest.
        /// </summary>
        public static SKRect PEFitRect(SKBitmap bitmap, SKRect dest)
        {
            float scale = Math.Min(dest.Width / bitmap.Width, dest.Height / bitmap.Height);
            float width = scale * bitmap.Width;
            float height = scale * bitmap.Height;

            return SKRect.Create(dest.MidX - width / 2, dest.MidY - height / 2, width, height);
        }
    }
}
