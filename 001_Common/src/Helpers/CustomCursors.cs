using System.Drawing;
using System.Windows.Forms;

namespace Common.Helpers
{
    public static class CustomCursors
    {
        /// <summary>A cursor that shows the bitmap, with its hot spot at the given pixel.</summary>
        public static Cursor CreateCursor(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            // The bitmap is drawn so that the hot spot lands in the middle of the cursor image,
            // where the system places the pointer's hot spot.
            Bitmap image = new Bitmap(bmp.Width * 2, bmp.Height * 2);
            using (Graphics g = Graphics.FromImage(image))
                g.DrawImage(bmp, bmp.Width - xHotSpot, bmp.Height - yHotSpot, bmp.Width, bmp.Height);
            return new Cursor(image.GetHicon());
        }
    }
}
