/*
 * Checks that the simulation menu items follow the run state on a Main window from Box.NewMain.
 * The WhileRunning items must be enabled only after InitNew, the WhileIdle items only before it
 * and after Close. Close is called through its handler by name while a timer shuts any Start form,
 * and the catenary switches form is then expected hidden and replaced.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenviRen.UI;
using Signals_Basic;
using Signals_Basic.Forms;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        static readonly string[] WhileRunning = { "pauseToolStripMenuItem", "spawnToolStripMenuItem", "saveToolStripMenuItem", "closeToolStripMenuItem" };
        static readonly string[] WhileIdle = { "newToolStripMenuItem", "loadToolStripMenuItem" };

        /// <summary>
        /// Each name in both lists is checked, so a menu item missing from the lists goes
        /// unchecked. running true expects the first list enabled and the second disabled.
        /// </summary>
        static void AssertRunning(Main main, bool running)
        {
            Assert.All(WhileRunning, name => Assert.Equal(running, Box.Get<ToolStripMenuItem>(main, name).Enabled));
            Assert.All(WhileIdle, name => Assert.Equal(!running, Box.Get<ToolStripMenuItem>(main, name).Enabled));
        }

        [Fact]
        public void SimulationItemsAreAvailableOnlyWhileASimulationRunsAndCloseEndsItsWindows()
        {
            Main main = Box.NewMain();
            try
            {
                AssertRunning(main, false);
                main.InitNew();
                AssertRunning(main, true);

                // Without -f there is no console, and a double-click on the status bar does nothing.
                StatusStrip status = Box.Get<StatusStrip>(main, "statusStrip");
                // OnDoubleClick is protected on Control, so it is reached by reflection. The step
                // passes as long as the call throws nothing.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(status, new object[] { EventArgs.Empty });

                CatenarySwitchesForm catenary = main.CatenarySwitchesForm;
                catenary.Show();

                // Close shows the Start dialog again; this timer dismisses it.
                Timer dismiss = new Timer { Interval = 100 };
                dismiss.Tick += (s, e) => Application.OpenForms.OfType<Start>().ToList().ForEach(f => f.Close());
                dismiss.Start();
                Box.Call(main, "closeToolStripMenuItem_Click", null, EventArgs.Empty);
                dismiss.Dispose();

                AssertRunning(main, false);
                Assert.False(catenary.Visible);
                // The field must hold a new instance, so the form shown before Close is not the
                // one the next simulation gets.
                Assert.NotSame(catenary, Box.Get<CatenarySwitchesForm>(main, "catenarySwitchesForm"));
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
