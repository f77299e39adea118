/*
 * Tracks which feeder powers each catenary group and spreads power or its loss through the
 * network. A closed serial connector feeds one group, and closed parallel connectors link groups
 * to each other. PowerOnSetFeeders floods a feeder name outward through closed parallels and
 * enables each group it reaches. If the flood meets a closed serial connector on a different
 * feeder, both feeders trip. TriggerTrip marks every serial connector of a feeder as Tripped, and
 * PropagateLoss then floods outward, disabling groups and blanking their feeder. Every flood uses
 * the Visited flag on the groups of one Sim, so ClearVisitedGroups must run before each pass, or
 * groups left marked from earlier are skipped.
 */
using RenviRen.Infrastructure;
using System.Collections.Generic;
using RenviRen.Simulation;

namespace RenviRen.Infrastructure
{
    public class CatenaryNetwork
    {
        /// <summary>
        /// Only a serial connector starts a loss flood. It ignores the connector's state, so
        /// callers set Tripped first. From the connector's group it walks every closed parallel
        /// into the two-argument overload, and the Visited flag stops cycles.
        /// </summary>
        static public void PropagateLoss(CatenaryConnector connector)
        {
            if (connector is CatenarySerial)
            {
                CatenaryGroup from = (connector as CatenarySerial).CatenaryGroup;
                if (!from.Visited)
                {
                    from.Visited = true;
                    for (int connectorID = 0; connectorID < from.ConnectorCount; connectorID++)
                    {
                        if (from[connectorID] is CatenaryParallel && (from[connectorID] as CatenaryParallel).State == CatenaryConnector.Status.Closed)
                        {
                            if ((from[connectorID] as CatenaryParallel).Source == from)
                            {
                                PropagateLoss(((from[connectorID] as CatenaryParallel)), from);
                            }
                            else
                            {
                                PropagateLoss(((from[connectorID] as CatenaryParallel)), from);
                            }
                        }
                    }
                    // Groups are disabled after their neighbours have been walked, so the group
                    // where the flood starts is disabled last.
                    from.Disable();
                    from.Feeder = "";
                }
            }
        }
        /// <summary>
        /// Carries the loss across one parallel connector. It disables the group at its far end and
        /// continues through that group's closed parallels, marking each group Visited before going
        /// deeper.
        /// </summary>
        static public void PropagateLoss(CatenaryConnector connector, CatenaryGroup from)
        {
            if (connector is CatenaryParallel)
            {
                CatenaryGroup to = CatenaryNetwork.GetDownStreamGroup(from, connector as CatenaryParallel);
                if (!to.Visited)
                {
                    to.Visited = true;
                    for (int connectorID = 0; connectorID < to.ConnectorCount; connectorID++)
                    {
                        if (to[connectorID] is CatenaryParallel && (to[connectorID] as CatenaryParallel).State == CatenaryConnector.Status.Closed)
                        {
                            if ((to[connectorID] as CatenaryParallel).Source == to)
                            {
                                PropagateLoss(((to[connectorID] as CatenaryParallel)), to);
                            }
                            else
                            {
                                PropagateLoss(((to[connectorID] as CatenaryParallel)), to);
                            }
                        }
                    }
                    to.Disable();
                    to.Feeder = "";
                }
            }
        }

        /// <summary>
        /// Returns the end of the link that is not from. For a link with Source G1 and Destination
        /// G2, from G2 gives G1 and from G1 gives G2. Any other group also gives Destination.
        /// </summary>
        private static RenviRen.Simulation.CatenaryGroup GetDownStreamGroup(RenviRen.Simulation.CatenaryGroup from, CatenaryParallel catenaryParallel)
        {
            if (catenaryParallel.Destination == from)
                return catenaryParallel.Source;
            else return catenaryParallel.Destination;
        }

        /// <summary>
        /// Does nothing unless the serial connector is Closed. The group takes the connector's
        /// feeder name and is enabled, then each of its connectors is followed. The originating
        /// serial connector is also among these, but its feeder equals the group's, so it is not
        /// seen as a conflict.
        /// </summary>
        public static void PowerOnSetFeeders(CatenarySerial serialConnector)
        {
            if (serialConnector.State == CatenaryConnector.Status.Closed)
            {
                CatenaryGroup cg = serialConnector.CatenaryGroup;
                cg.Feeder = serialConnector.Feeder;
                cg.Enable();
                cg.Visited = true; //don't loop back
                for (int connectorID = 0; connectorID < cg.ConnectorCount; connectorID++)
                {
                    string tripFeeder = PowerOnSetFeeders(cg, cg[connectorID], cg.Feeder);
                    if (tripFeeder != null)
                    {
                        // On a conflict the visited flags are cleared before each trip, so each
                        // feeder's loss flood starts fresh. The own feeder is tripped first, then
                        // the conflicting one, and the scan stops.
                        ClearVisitedGroups(cg.Simulation);
                        string originalFeeder = cg.Feeder;
                        TriggerTrip(originalFeeder, cg.Simulation);
                        ClearVisitedGroups(cg.Simulation);
                        TriggerTrip(tripFeeder, cg.Simulation);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the conflicting feeder's name, or null when the branch is free of conflict. A
        /// non-null result is passed straight up the recursion and stops every loop above it.
        /// </summary>
        private static string PowerOnSetFeeders(CatenaryGroup from, CatenaryConnector catenaryConnector, string feeder)
        {
            // A closed serial connector that belongs to another feeder means two feeders now meet.
            if (catenaryConnector is CatenarySerial && (catenaryConnector as CatenarySerial).State == CatenaryConnector.Status.Closed && (catenaryConnector as CatenarySerial).Feeder != feeder)
            {
                return (catenaryConnector as CatenarySerial).Feeder;
            }
            if (catenaryConnector is CatenaryParallel && (catenaryConnector as CatenaryParallel).State == CatenaryConnector.Status.Closed)
            {
                CatenaryGroup to = CatenaryNetwork.GetDownStreamGroup(from, catenaryConnector as CatenaryParallel);
                if (!to.Visited)
                {
                    to.Visited = true;
                    to.Feeder = feeder;
                    to.Enable();
                    for (int connectorID = 0; connectorID < to.ConnectorCount; connectorID++)
                    {
                        string tripFeeder = PowerOnSetFeeders(to, to[connectorID], feeder); 
                        if (tripFeeder != null)
                            return tripFeeder;
                    }
                }
            }
            return null;
        }

        public static void ClearVisitedGroups(RenviRen.Simulation.Sim simulation)
        {
            foreach (RenviRen.Simulation.CatenaryGroup cg in simulation.catenaryGroups)
            {
                cg.Visited = false;
            }
        }

        /// <summary>
        /// All matching breakers are queued before any of them is changed, so the scan of
        /// catenarySystem sees the states as they were.
        /// </summary>
        internal static void TriggerTrip(string feeder, RenviRen.Simulation.Sim simulation)
        {
            Queue<CatenarySerial> triggerBreakers = new Queue<CatenarySerial>();
            
            for (int serialNum = 0; serialNum < simulation.catenarySystem.Count; serialNum++)
            {
                if (simulation.catenarySystem[serialNum] is CatenarySerial)
                {
                    CatenarySerial serialTrip = (simulation.catenarySystem[serialNum] as CatenarySerial);
                    if (serialTrip.Feeder == feeder) triggerBreakers.Enqueue(serialTrip);
                }
            }
            while (triggerBreakers.Count > 0)
            {
                CatenarySerial trip = triggerBreakers.Dequeue();
                trip.State = RenviRen.Simulation.CatenaryConnector.Status.Tripped;
                // Flags are reset for every breaker, so each breaker floods its own area even when
                // an earlier breaker already covered it.
                ClearVisitedGroups(simulation);
                PropagateLoss(trip);
            }
        }

        /// <summary>
        /// Clears flags left by any earlier pass, so the power flood can reach every group.
        /// </summary>
        internal static void PropagatePower(CatenarySerial catenarySerial)
        {
            ClearVisitedGroups(catenarySerial.CatenaryGroup.Simulation);
            PowerOnSetFeeders(catenarySerial);
        }
    }
}
