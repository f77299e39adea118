/*
 * Steps the simulation clock through the Sim's key properties, using a Sim built on a bare Form
 * with null for most other arguments. It checks the multiplier, the onMultiplierChange value and
 * the paused state.
 */
using System;
using System.Windows.Forms;
using RenviRen.Simulation;
using Xunit;

namespace Tests
{
    public class SimClockTests
    {
        static readonly DateTime Start = new DateTime(1965, 7, 14, 12, 0, 16);

        static Sim NewSim()
        {
            return new Sim(new Form(), null, null, Start, null);
        }

        [Fact]
        public void SpeedKeysStepTheMultiplierCapAtFourAndPauseBelowOne()
        {
            Sim sim = NewSim();
            double changed = 0;
            sim.timer.onMultiplierChange += (s, m) => changed = m;
            sim.P = true;
            Assert.False(sim.timer.Paused);
            // Three Plus steps take the multiplier from 1 to 4, and the further two leave it at 4.
            // Three Minus steps return it to 1, and one more pauses instead of going lower.
            for (int i = 0; i < 5; i++)
                sim.Plus = true;
            Assert.Equal(4, sim.timer.SpeedMultiplier);
            Assert.Equal(4, changed);
            for (int i = 0; i < 3; i++)
                sim.Minus = true;
            Assert.Equal(1, sim.timer.SpeedMultiplier);
            sim.Minus = true;
            Assert.True(sim.timer.Paused);
            // Plus while paused resumes at 1 instead of stepping to 2.
            sim.Plus = true;
            Assert.False(sim.timer.Paused);
            Assert.Equal(1, sim.timer.SpeedMultiplier);
            sim.P = true;
            Assert.True(sim.timer.Paused);
        }
    }
}
