/*
 * A test that moves the demo box's catenary connectors directly and checks feeder states and which
 * tracks have power, in a new game closed in finally.
 */
using RenviRen;
using RenviRen.Infrastructure;
using RenviRen.Simulation;
using Signals_Basic;
using Xunit;
using Status = RenviRen.Simulation.CatenaryConnector.Status;

namespace Tests
{
    public class CatenaryTests
    {
        /// <summary>
        /// The Oostveen line has its own feeder: closing the connector E onto the station trips
        /// both feeders; with E open again each tripped feeder is opened and closed back to power.
        /// </summary>
        [Fact]
        public void ClosingTheConnectorBetweenTwoFeedersTripsThemAndEachComesBackAfterOpening()
        {
            Main main = Box.NewGame();
            Sim sim = Box.SimOf(main);
            try
            {
                CatenarySerial f1 = null, f2 = null;
                CatenaryParallel e = null;
                // Connectors are picked out by name; a name absent from the box leaves its
                // variable null, so the asserts below throw.
                for (int i = 0; i < sim.catenarySystem.Count; i++)
                {
                    CatenaryConnector c = sim.catenarySystem[i];
                    if (c.Name == "F1") f1 = (CatenarySerial)c;
                    if (c.Name == "F2") f2 = (CatenarySerial)c;
                    if (c.Name == "E") e = (CatenaryParallel)c;
                }
                // As the later asserts show, P2 loses and regains power with F1, and EA with F2.
                Track station = sim.TrackByDescription("P2"), line = sim.TrackByDescription("EA");
                Assert.Equal(Status.Open, e.State);
                Assert.True(station.CatenaryPowered && line.CatenaryPowered);

                e.Move();
                Assert.Equal(Status.Tripped, f1.State);
                Assert.Equal(Status.Tripped, f2.State);
                Assert.False(station.CatenaryPowered || line.CatenaryPowered);

                // Opening E first separates the two feeders, so each feeder's pair of Moves,
                // tripped to open and open to closed, repowers only its own side.
                e.Move();
                f1.Move();
                f1.Move();
                Assert.True(station.CatenaryPowered);
                Assert.False(line.CatenaryPowered);
                f2.Move();
                f2.Move();
                Assert.Equal(Status.Closed, f2.State);
                Assert.True(line.CatenaryPowered);
            }
            finally
            {
                Box.Close(main);
            }
        }
    }
}
