using System.Windows.Forms;

namespace Common.Helpers
{
    /// <summary>A panel that paints double-buffered, without flicker.</summary>
    public class SuperPanel : Panel
    {
        public SuperPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }
    }
}
