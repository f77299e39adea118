/*
 * UI tests that drive the main window through reflection on its private members: one starts with
 * the fastdebug field set and works the debug console from the status bar and its command box, the
 * other watches the speed label while paused. Each closes its window in finally.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenviRen.Simulation;
using Signals_Basic;
using Signals_Basic.Forms;
using Xunit;

namespace Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void FastStartAttachesAConsoleThatTheStatusBarTogglesAndWhoseCommandsAct()
        {
            Main main = Box.NewMain();
            // The flag has to be set before InitNew, as the simulation is built there.
            Box.Set(main, "fastdebug", true);
            main.InitNew();
            Sim sim = Box.SimOf(main);
            try
            {
                Assert.NotEmpty(Box.Get<ListBox>(sim.Console, "lines").Items);
                StatusStrip status = Box.Get<StatusStrip>(main, "statusStrip");
                // OnDoubleClick is protected, so it is invoked by reflection as a user's
                // double-click would raise it; the first call shows the console and its Commands
                // form, the second hides both.
                MethodInfo doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
                doubleClick.Invoke(status, new object[] { EventArgs.Empty });
                Assert.True(sim.Console.Visible);
                Commands commands = sim.Console.OwnedForms.OfType<Commands>().Single();
                Assert.True(commands.Visible);

                TextBox line = Box.Get<TextBox>(commands, "textBox1");
                line.Text = "set speed 2";
                // The key handler is called with Enter directly; the asserts check that it ran the
                // command and emptied the line.
                Box.Call(commands, "textBox1_KeyDown", line, new KeyEventArgs(Keys.Enter));
                Assert.Equal(2, sim.timer.SpeedMultiplier);
                Assert.Equal("", line.Text);

                doubleClick.Invoke(status, new object[] { EventArgs.Empty });
                Assert.False(sim.Console.Visible);
                Assert.False(commands.Visible);
            }
            finally
            {
                Box.Close(main);
            }
        }

        [Fact]
        public void SpeedLabelBlinksWhilePaused()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                ToolStripStatusLabel speed = Box.Get<ToolStripStatusLabel>(main, "speedLabel");
                sim.Pause();
                Assert.Equal(" 0x ", speed.Text);
                Color first = speed.ForeColor;
                // The blink is timer-driven, so messages are pumped for up to two real seconds
                // until the colour differs from the one first read.
                DateTime end = DateTime.Now.AddSeconds(2);
                bool changed = false;
                while (DateTime.Now < end && !changed)
                {
                    Application.DoEvents();
                    changed = speed.ForeColor != first;
                }
                Assert.True(changed);
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
