using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Common.Helpers
{
    public static class CustomCursors
    {
        /// <summary>A cursor that shows the bitmap, with its hot spot at the given pixel.</summary>
        public static Cursor CreateCursor(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            // The bitmap is written as a cursor file of one 32-bit image, whose header holds the hot
            // spot, and the cursor is read from that: Mono cannot use an icon handle as a cursor.
            // The mask hides the transparent pixels; Mono shows the others white if white, else black.
            int width = bmp.Width, height = bmp.Height;
            int maskRow = (width + 31) / 32 * 4;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Header: reserved, type 2 (cursor), one image; its entry: size, no palette, hot spot,
            // byte count and offset of the image.
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)width);
            writer.Write((byte)height);
            writer.Write((short)0);
            writer.Write((short)xHotSpot);
            writer.Write((short)yHotSpot);
            writer.Write(40 + (width * 4 + maskRow) * height);
            writer.Write(22);
            // The image: a bitmap header (its height counts the colour and the mask rows), then
            // the colour rows and the mask rows, each from the bottom up.
            writer.Write(40);
            writer.Write(width);
            writer.Write(height * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(new byte[24]);
            for (int y = height - 1; y >= 0; y--)
                for (int x = 0; x < width; x++)
                    writer.Write(bmp.GetPixel(x, y).ToArgb());
            for (int y = height - 1; y >= 0; y--)
            {
                byte[] mask = new byte[maskRow];
                for (int x = 0; x < width; x++)
                    if (bmp.GetPixel(x, y).A < 128)
                        mask[x / 8] |= (byte)(0x80 >> (x % 8));
                writer.Write(mask);
            }
            stream.Position = 0;
            return new Cursor(stream);
        }
    }
}
