/*
 * Round-trips a game through a file. One Main reverses switch 1 with key K1, notes the clock and
 * writes the Sim with its private SerializeToFile. A second Main is set up by hand the way
 * LoadExisting would be, reads the file back and begins. The test checks that the key, switch,
 * lock and running clock survived, and then that a file holding anything but a game is refused.
 * The temporary file is deleted in finally blocks so each phase cleans up even when an assertion
 * fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RenviRen;
using RenviRen.Simulation;
using RenviRen.UI.Buttons;
using Signals_Basic;
using Signals_Basic.Forms;
using Xunit;

namespace Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void SavedGameLoadsWithItsSwitchesKeysAndClock()
        {
            string file = Path.GetTempFileName();
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            DateTime saved;
            try
            {
                SwitchKey key = sim.switchKeys.First(k => k.Description == "K1");
                key.State = SwitchKeyState.Reverse;
                Assert.True(Box.RunUntil(sim, 1, () => key.LinkedSwitch.SwitchState == Switch.State.Reverse));
                // The clock at save time is the lower bound the loaded clock is checked against.
                saved = sim.timer.Now;
                Box.Call(main, "SerializeToFile", sim, file);
            }
            finally
            {
                Box.Close(main);
            }

            // What LoadExisting does once its file dialog has given the file.
            main = Box.NewMain();
            Assembly program = typeof(Main).Assembly;
            // Statics and the private wait form are set before DeserializeFromFile; the result
            // then goes into the private sim field and gets the localization before Begin starts
            // it.
            Sim.parent_static = main;
            Sim.rmPanel_static = new ResourceManager(Demo.ResourceManager.BaseName, program);
            Sim.rmSystem_static = new ResourceManager(NX_Arnhem.ResourceManager.BaseName, program);
            Box.Set(main, "wf", new WaitForm(main));
            sim = (Sim)Box.Call(main, "DeserializeFromFile", file);
            Box.Set(main, "sim", sim);
            sim.Loc = main.localization;
            Box.Call(main, "Begin");
            try
            {
                Assert.Equal(SwitchKeyState.Reverse, sim.switchKeys.First(k => k.Description == "K1").State);
                Switch points = sim.switches.First(s => s.Description == "1");
                Assert.Equal(Switch.State.Reverse, points.SwitchState);
                Assert.True(points.Locked);
                Assert.False(sim.timer.Paused);
                // The loaded clock must resume from the saved time, at most a minute later.
                Assert.True(sim.timer.Now >= saved && sim.timer.Now < saved.AddMinutes(1));
                Assert.True(Box.RunUntil(sim, 1, () => sim.timer.Now > saved.AddSeconds(5)));
                // Switch 1 still reversed after the clock has run on shows the restored state
                // holds.
                Assert.Equal(Switch.State.Reverse, points.SwitchState);
                Assert.NotNull(sim.schedule);
                Assert.NotNull(sim.commForm);
            }
            finally
            {
                Box.Close(main);
                File.Delete(file);
            }

            // A file that holds anything but a game is refused before what it holds is made.
            using (FileStream other = File.Create(file))
                new BinaryFormatter().Serialize(other, new ArrayList());
            main = Box.NewMain();
            try
            {
                // The failure inside DeserializeFromFile comes back wrapped in
                // TargetInvocationException, so the cause is checked on InnerException.
                Exception refused = Assert.Throws<TargetInvocationException>(() => Box.Call(main, "DeserializeFromFile", file));
                Assert.IsType<SerializationException>(refused.InnerException);
            }
            finally
            {
                // No game was begun on this Main, so it is disposed directly.
                main.Dispose();
                File.Delete(file);
            }
        }
    }
}
