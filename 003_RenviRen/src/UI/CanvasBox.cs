namespace System.Windows.Forms
{
    /// <summary>The panel's picture, painted double-buffered so redraws do not flicker.</summary>
    public class CanvasBox : PictureBox
    {
        public CanvasBox()
        {
            DoubleBuffered = true;
        }
    }
}
