/*
 * Exercises a freshly started game end to end. Each test gets a Main from Box.NewGame and pulls
 * its Sim out with Box.SimOf. It drives that Sim through public members, or through private ones
 * reached by name via Box.Call and reflection. It closes the Main in a finally block, so a failed
 * assertion doesn't leave it open. Checks that take simulated time go through Box.RunUntil, whose
 * result the assertions require to be true once the condition holds. Tracks, signals, switches and
 * keys are looked up by their descriptions, so the tests depend on those names being in the layout
 * a new game loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenviRen.Vehicles;
using RenviRen;
using RenviRen.Routes;
using RenviRen.Simulation;
using RenviRen.TimeTable;
using RenviRen.UI.Buttons;
using Signals_Basic;
using Xunit;

namespace Tests
{
    public class NewGameTests
    {
        [Fact]
        public void KeyThrowsItsSwitchAndSignalWithEndButtonSetsARoute()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                Assert.NotNull(sim.panel);
                Assert.NotNull(sim.commForm);
                // A new game starts with no salary; the later check for 5 shows that setting the
                // route is what earns it.
                Assert.Equal(0, sim.salary.CurrentSalary);

                // Two occupations of the points track hold its switches until the last one clears.
                Track points = sim.TrackByDescription("W1");
                points.Occupy();
                points.Occupy();
                points.Deoccupy();
                Assert.True(sim.SwitchByName("1").Locked);
                points.Deoccupy();
                Assert.False(sim.SwitchByName("1").Locked);
                SwitchKey key = sim.switchKeys.First(k => k.Description == "K1");
                // Turning the key only moves its linked switch as the simulation runs, hence
                // RunUntil rather than an immediate check.
                key.State = SwitchKeyState.Reverse;
                Assert.True(Box.RunUntil(sim, 1, () => key.LinkedSwitch.SwitchState == Switch.State.Reverse));
                // Back to Neutral so the key no longer holds the switch; the route set next can
                // then return it to Normal, as asserted below.
                key.State = SwitchKeyState.Neutral;

                Signal entry = sim.signals.First(s => s.Description == "12");
                // Pressing the entry signal and then an end button requests the route between
                // them; the signal shows Proceed only once that route is set.
                entry.Press();
                sim.endbuttons[0].Press();
                Assert.True(Box.RunUntil(sim, 2, () => entry.SignalAspect == Signal.VisualAspect.Proceed));
                Assert.Equal(Switch.State.Normal, key.LinkedSwitch.SwitchState);
                Assert.Equal(5, sim.salary.CurrentSalary);
            }
            finally
            {
                Box.Close(main);
            }
        }
    
        [Fact]
        public void TrainEntersOnTheRouteSetStopsAtThePlatformAndEarns()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                sim.signals.First(s => s.Description == "12").Press();
                sim.endbuttons[0].Press();
                // Speeds the clock twenty-fold so the train can spawn, run and stop within the
                // RunUntil budgets.
                sim.timer.SpeedMultiplier = 20;
                // The diesel railcar row: 1.2 maximum and 0.7 normal deceleration, 0.9 acceleration.
                VehiclePhysics railcar = sim.consistList.ConsistPhysics(1);
                Assert.Equal(0.9, railcar.MaxAcceleration);
                Assert.Equal(1.2, railcar.MaxDeceleration);
                Consist train = null;
                int stopsAndStarts = 0;
                // Counts speed changes for the tracked train only; train is still null until the
                // spawn check below assigns it, so earlier events don't count.
                sim.onConsistSpeedChange += c => { if (c == train) stopsAndStarts++; };
                // The predicate assigns train as a side effect, so every later check uses the
                // consist spawned on the Haverdam entry track.
                Assert.True(Box.RunUntil(sim, 8, () => (train = sim.consistList.Consists.Values.Cast<Consist>().FirstOrDefault(c => c.SpawnTrack.Description == "SPAWN_HAVERDAM_0")) != null));
                // Each track the train stands on reports the span it covers there.
                Assert.True(Box.RunUntil(sim, 8, () => train.On.Count >= 2));
                for (int i = 0; i < train.On.Count; i++)
                    Assert.Contains(new Collision(train.On.Peek(i), sim.consistList.Consists, null).Boundaries, b => b.consist == train);
                // A stop is shown by speed zero while the last occupied track is platform P1.
                Assert.True(Box.RunUntil(sim, 8, () => train.On.Last.Description == "P1" && train.Speed == 0));
                // The stop at the platform, passed on once by the timetable and once by the simulation.
                Assert.Equal(2, stopsAndStarts);
                // Any earning above the 5 from the route shows the stop was paid for.
                Assert.True(Box.RunUntil(sim, 3, () => sim.salary.CurrentSalary > 5));
                Assert.True(Box.RunUntil(sim, 8, () => sim.consistList.Consists.Values.Cast<Consist>().Any(c => c.SpawnTrack.Description == "SPAWN_OOSTVEEN_0")));
            }
            finally
            {
                Box.Close(main);
            }
        }

        [Fact]
        public void StopsAreDatedFromTheEntryAndStayWithTheirOwnRun()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                // ParsePlatformStop is private and reached by name; its comma-separated input ends
                // in arrival and departure times, which get their dates from EntryPoint_time.
                TimeTableItem late = new TimeTableItem(sim);
                late.TrainModel = 1;
                late.EntryPoint_time = new DateTime(1965, 7, 14, 23, 50, 0);
                Box.Call(late, "ParsePlatformStop", "Lodelo,1,00:05,00:07");
                // With entry at 23:50 on 14 July, the 00:05 arrival and 00:07 departure both land
                // on 15 July.
                Assert.Equal(new DateTime(1965, 7, 15, 0, 5, 0), late.PlatformStops[0].Arrive);
                Assert.Equal(new DateTime(1965, 7, 15, 0, 7, 0), late.PlatformStops[0].Depart);

                // A delayed entry past its stop's time keeps the stop on its own day.
                TimeTableItem delayed = new TimeTableItem(sim);
                delayed.TrainModel = 1;
                delayed.EntryPoint_time = new DateTime(1965, 7, 14, 12, 25, 0);
                Box.Call(delayed, "ParsePlatformStop", "Lodelo,1,12:10,12:12");
                // The 12:10 arrival is earlier than the 12:25 entry yet keeps 14 July, so being
                // before the entry time alone doesn't push a stop to the next day.
                Assert.Equal(new DateTime(1965, 7, 14, 12, 10, 0), delayed.PlatformStops[0].Arrive);

                // The copy starts with late's one stop; adding a second to the copy must leave
                // late with just its own, so the two lists are separate.
                TimeTableItem copy = new TimeTableItem(late);
                Box.Call(copy, "ParsePlatformStop", "Lodelo,2,00:35,00:37");
                Assert.Single(late.PlatformStops);
                Assert.Equal(2, copy.PlatformStops.Count);
            }
            finally
            {
                Box.Close(main);
            }
        }

        [Fact]
        public void AnotherFreeSpawnTrackIsAnAlternativeToAnExcludedOne()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                Track entry = sim.TrackByDescription("SPAWN_HAVERDAM_0");
                // The private overload is picked by its exact parameter types, Track and
                // List<Track>; Invoke hands back a boxed bool.
                MethodInfo alternativeExists = typeof(Sim).GetMethod("AlternativeExists", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Track), typeof(List<Track>) }, null);
                // The entry track is itself the excluded one, so true means some other free spawn
                // track was found.
                Assert.True((bool)alternativeExists.Invoke(sim, new object[] { entry, new List<Track> { entry } }));
            }
            finally
            {
                Box.Close(main);
            }
        }

        [Fact]
        public void FlankEntryKeepsTheRequiredStateOfItsSwitch()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                FlankList flanks = new FlankList(sim);
                // One trigger track W1 with one flank holding switch 2, whose Wish of False must
                // be read as a required Reverse state.
                flanks.Load("<FlankList><Trigger Name=\"W1\"><Flank hash=\"1\"><Switch id=\"2\" Name=\"2\" Wish=\"False\">1</Switch></Flank></Trigger></FlankList>");
                // Indexed first by flank, then by switch entry within it.
                Assert.Equal(Switch.State.Reverse, flanks.FlanksOfTrack(sim.TrackByDescription("W1"))[0][0].RequiredState);
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
