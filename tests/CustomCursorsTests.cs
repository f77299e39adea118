using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Helpers;
using Signals_Basic;
using Xunit;

namespace Tests
{
    public class CustomCursorsTests
    {
        /// <summary>The danger cursor (F5) is read from its bitmap: a cursor of the bitmap's size
        /// with a handle, not one the windowing system cannot use.</summary>
        [Fact]
        public void DangerCursorHasTheBitmapsSizeAndAHandle()
        {
            Bitmap bmp = NX_Arnhem.danger_generic;
            Cursor cursor = CustomCursors.CreateCursor(bmp, 0, 0);
            Assert.Equal(bmp.Size, cursor.Size);
            Assert.NotEqual(IntPtr.Zero, cursor.Handle);
        }
    }
}
