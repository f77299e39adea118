/*
 * Both methods open a Graphics on the destination bitmap, switch it to SourceCopy and draw, so
 * each call overwrites its target rectangle and disposes the Graphics before returning.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Compositing
{
    /// <summary>Pixel copies onto bitmaps that replace what was there, alpha included.</summary>
    public static class Operations
    {
        public static void StraightCopy(Bitmap source, System.Drawing.Rectangle sourceRect, Bitmap dest, System.Drawing.Rectangle destRect)
        {
            using (Graphics g = Graphics.FromImage(dest))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                // Nearest-neighbour sampling keeps pixel values exact when the two rectangles
                // differ in size, where smoothing would mix neighbours into new colours.
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(source, destRect, sourceRect, GraphicsUnit.Pixel);
            }
        }

        /// <summary>Fills the rectangle with one colour, given as 0xAARRGGBB.</summary>
        public static void Rectangle(Bitmap dest, System.Drawing.Rectangle rect, uint argb)
        {
            using (Graphics g = Graphics.FromImage(dest))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(unchecked((int)argb))))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.FillRectangle(brush, rect);
            }
        }
    }
}
