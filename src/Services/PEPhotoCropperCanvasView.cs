using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace picEditor.Services
{
    /// <summary>
    /// Shows the picture with a crop rectangle whose corners are dragged with a finger.
    /// </summary>
    public class PEPhotoCropperCanvasView : SKCanvasView
    {
        // How near a press must land to a corner to take it, in view pixels.
        const float CornerRadius = 50;

        // The smallest side the crop rectangle keeps, in picture pixels.
        const float MinimumSize = 10;

        SKBitmap bitmap;

        // The crop rectangle, in picture pixels.
        SKRect croprect;

        // Where the picture was last drawn, to map touches back to picture pixels.
        SKRect viewrect;

        // 0 top left, 1 top right, 2 bottom right, 3 bottom left; -1 while no corner is held.
        int corner = -1;

        public PEPhotoCropperCanvasView(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
            croprect = new SKRect(0, 0, bitmap.Width, bitmap.Height);
            EnableTouchEvents = true;
        }

        public SKBitmap CroppedBitmap
        {
            get
            {
                SKRectI crop = SKRectI.Round(croprect);
                SKBitmap cropped = new SKBitmap(crop.Width, crop.Height);

                using (SKCanvas canvas = new SKCanvas(cropped))
                {
                    canvas.DrawBitmap(bitmap, crop, new SKRect(0, 0, crop.Width, crop.Height));
                }
                return cropped;
            }
        }

        SKPoint[] PECorners(SKRect rect) => new[]
        {
            new SKPoint(rect.Left, rect.Top), new SKPoint(rect.Right, rect.Top),
            new SKPoint(rect.Right, rect.Bottom), new SKPoint(rect.Left, rect.Bottom)
        };

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            viewrect = PEBitmapExtensions.PEFitRect(bitmap, args.Info.Rect);
            canvas.DrawBitmap(bitmap, viewrect);

            float scale = viewrect.Width / bitmap.Width;
            SKRect rect = new SKRect(viewrect.Left + croprect.Left * scale, viewrect.Top + croprect.Top * scale,
                                     viewrect.Left + croprect.Right * scale, viewrect.Top + croprect.Bottom * scale);

            using (SKPaint shade = new SKPaint { Color = new SKColor(0, 0, 0, 0x80) })
            using (SKPaint mark = new SKPaint { Color = SKColors.White, Style = SKPaintStyle.Stroke, StrokeWidth = 3 })
            {
                // Darkens the picture outside the crop rectangle.
                canvas.Save();
                canvas.ClipRect(rect, SKClipOperation.Difference);
                canvas.DrawRect(viewrect, shade);
                canvas.Restore();

                canvas.DrawRect(rect, mark);
                foreach (SKPoint point in PECorners(rect))
                {
                    canvas.DrawCircle(point, 10, mark);
                }
            }
        }

        protected override void OnTouch(SKTouchEventArgs args)
        {
            base.OnTouch(args);

            float scale = viewrect.Width / bitmap.Width;
            if (scale <= 0)
                return;
            SKPoint point = new SKPoint((args.Location.X - viewrect.Left) / scale, (args.Location.Y - viewrect.Top) / scale);

            if (args.ActionType == SKTouchAction.Pressed)
            {
                SKPoint[] corners = PECorners(croprect);
                for (int i = 0; i < corners.Length; i++)
                {
                    if (SKPoint.Distance(corners[i], point) * scale <= CornerRadius)
                    {
                        corner = i;
                        // Only a handled press makes the view send the moves that follow.
                        args.Handled = true;
                        break;
                    }
                }
            }
            else if (args.ActionType == SKTouchAction.Moved && corner >= 0)
            {
                // The corner stays inside the picture and short of the opposite corner.
                if (corner == 0 || corner == 3)
                    croprect.Left = Math.Max(0, Math.Min(croprect.Right - MinimumSize, point.X));
                else
                    croprect.Right = Math.Min(bitmap.Width, Math.Max(croprect.Left + MinimumSize, point.X));

                if (corner < 2)
                    croprect.Top = Math.Max(0, Math.Min(croprect.Bottom - MinimumSize, point.Y));
                else
                    croprect.Bottom = Math.Min(bitmap.Height, Math.Max(croprect.Top + MinimumSize, point.Y));

                args.Handled = true;
                InvalidateSurface();
            }
            else if (args.ActionType == SKTouchAction.Released)
            {
                corner = -1;
            }
        }
    }
}
