using System;
using System.Drawing;
using RenviRen.Simulation;
using Signals_Basic;
using Xunit;

namespace Tests
{
    public class DangerTests
    {
        /// <summary>F5 puts the danger label cursor on the panel: a cursor of the danger bitmap's
        /// size with a handle, not one the windowing system cannot use.</summary>
        [Fact]
        public void DangerModeKeySetsTheDangerCursorOnThePanel()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                sim.F5 = true;
                Assert.True(sim.PlacingDangerLabel);
                Assert.Equal(NX_Arnhem.danger_generic.Size, sim.panel.Cursor.Size);
                Assert.NotEqual(IntPtr.Zero, sim.panel.Cursor.Handle);
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
