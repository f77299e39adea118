using System.Linq;
using RenviRen.Vehicles;
using RenviRen;
using RenviRen.Routes;
using RenviRen.Simulation;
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
                // A fresh game has its panel and communications form, and the salary starts at
                // zero.
                Assert.NotNull(sim.panel);
                Assert.NotNull(sim.commForm);
                Assert.Equal(0, sim.salary.CurrentSalary);

                // Two occupations of the points track hold its switches until the last one clears.
                Track points = sim.TrackByDescription("W1");
                points.Occupy();
                points.Occupy();
                points.Deoccupy();
                // One of the two occupations is still held, so switch 1 stays locked.
                Assert.True(sim.SwitchByName("1").Locked);
                points.Deoccupy();
                Assert.False(sim.SwitchByName("1").Locked);
                SwitchKey key = sim.switchKeys.First(k => k.Description == "K1");
                key.State = SwitchKeyState.Reverse;
                // The switch moves only as simulated time passes, so the simulation runs until it
                // reports Reverse.
                Assert.True(Box.RunUntil(sim, 1, () => key.LinkedSwitch.SwitchState == Switch.State.Reverse));
                // The key is released, so setting the route can return switch 1 to Normal, as
                // checked below.
                key.State = SwitchKeyState.Neutral;

                Signal entry = sim.signals.First(s => s.Description == "12");
                entry.Press();
                sim.endbuttons[0].Press();
                Assert.True(Box.RunUntil(sim, 2, () => entry.SignalAspect == Signal.VisualAspect.Proceed));
                Assert.Equal(Switch.State.Normal, key.LinkedSwitch.SwitchState);
                // Setting the route is the only earning so far, so the salary goes from 0 to 5.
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
                // Speeds the clock twenty times so that the train's run fits within the RunUntil
                // limits below.
                sim.timer.SpeedMultiplier = 20;
                // The diesel railcar row: 1.2 maximum and 0.7 normal deceleration, 0.9 acceleration.
                VehiclePhysics railcar = sim.consistList.ConsistPhysics(1);
                Assert.Equal(0.9, railcar.MaxAcceleration);
                Assert.Equal(1.2, railcar.MaxDeceleration);
                Consist train = null;
                // The predicate assigns train, so the next waits can test the consist that spawned
                // at SPAWN_HAVERDAM_0.
                Assert.True(Box.RunUntil(sim, 8, () => (train = sim.consistList.Consists.Values.Cast<Consist>().FirstOrDefault(c => c.SpawnTrack.Description == "SPAWN_HAVERDAM_0")) != null));
                Assert.True(Box.RunUntil(sim, 8, () => train.On.Last.Description == "P1" && train.Speed == 0));
                // The platform stop must pay more than the 5 already earned for the route.
                Assert.True(Box.RunUntil(sim, 3, () => sim.salary.CurrentSalary > 5));
                Assert.True(Box.RunUntil(sim, 8, () => sim.consistList.Consists.Values.Cast<Consist>().Any(c => c.SpawnTrack.Description == "SPAWN_OOSTVEEN_0")));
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
                // Wish="False" loads as a required Reverse state, as asserted below.
                flanks.Load("<FlankList><Trigger Name=\"W1\"><Flank hash=\"1\"><Switch id=\"2\" Name=\"2\" Wish=\"False\">1</Switch></Flank></Trigger></FlankList>");
                Assert.Equal(Switch.State.Reverse, flanks.FlanksOfTrack(sim.TrackByDescription("W1"))[0][0].RequiredState);
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
