/*
 * ListView that turns on double buffering when built, so redraws flicker less.
 */
using System.Windows.Forms;

using System.Runtime.Remoting;

using RenviRen.Simulation;

namespace RenviRen.UI
{
    public class SuperListView : ListView
    {
        public SuperListView()
        {
            DoubleBuffered = true;
        }
        
    }
}
