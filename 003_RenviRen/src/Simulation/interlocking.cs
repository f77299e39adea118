/*
 * Sets and revokes routes by queuing work on the simulation's delayedDelegates, either for a set
 * time or behind a condition delegate. SetRoute counts the route's tracks and queues switch throws
 * and flank activation at staggered random delays. It then links the tracks and puts the start
 * signal into wait mode, and FinalSet turns it to proceed once FinalRouteCheckSet passes.
 * RevokeRoute queues RevokeDelay behind a time check, and RevokeDelay undoes the counts and links.
 * Switch Route and track RouteCount act as counters that each set raises and each revoke lowers,
 * so the two paths must stay in step, including for chained routes.
 */
using System;
using Common.Helpers;
using RenviRen.Routes;
using RenviRen.UI.Buttons;

namespace RenviRen.Simulation {
    public class Interlocking {
        public struct RouteCheck {
            public bool startSignalActive;
            public bool switchesCheck;
            public bool oppositeMovement;
            public bool flankingAvailable;
            public bool autoblocksectionProblem;
            public System.Collections.Generic.List<string> lockedSwitches;
        }

        /// <summary>
        /// These private delegate types let the static methods below be stored in a DelayedDelegate
        /// together with an object[] of arguments, whose order must match the parameters, e.g.
        /// {simulation, route}.
        /// </summary>
        private delegate bool RouteTimeUp(Sim simulation, Route route);

        private delegate void RevokeWithDelay(Sim simulation, Route route);

        private delegate void LockSw(Sim simulation, Route route);

        private delegate void LockOppMovement(Sim simulation, Route route);

        private delegate void ThrowSw(Route route, Switch sw, Switch.State state);

        private delegate void FinalSt(Sim simulation, Route route);

        private delegate bool FinalRouteChkSt(Sim simulation, Route route);

        private delegate void ActivateFl(Route route, Flank flank);

        private enum Direction {
            Left,
            Right,
            None
        }

        /// <summary>
        /// Serves as the condition paired with RevokeDelay: it becomes true once the clock reaches
        /// RevokeTarget.
        /// </summary>
        private static bool RouteRevokeTimeUp(Sim simulation, Route route) {
            return route.RevokeTarget <= simulation.timer.Now;
        }

        /// <summary>
        /// Undoes SetRoute for one route: it drops the track counts and flank records, then the
        /// switch and flank counts, and unlinks the start track. It then lowers RevokationCount and
        /// revokes any chained route.
        /// </summary>
        private static void RevokeDelay(Sim simulation, Route route) {
            route.Active = false;

            // Remove the occupied state and the flank protections

            for (int index = route.Items.Length - 1; index >= 0; index--) {
                RouteItem item = route.Items[index];
                if (item.AsObject is Track) {
                    item.AsTrack.RouteCount--;
                    item.AsTrack.ClearFlankSwitches();
                }
            }

            // And allow props to be reset

            foreach (RouteItem item in route.Items) {
                if (item.AsObject is Switch) {
                    // One decrement per switch item matches the one increment ThrowRouteSwitch
                    // gives the switch itself; the coupled partner's Route is neither raised there
                    // nor lowered here.
                    item.AsSwitch.Route--;

                    Switch swA = item.AsSwitch;
                    if (swA.CoupledWith != null) {
                        route.ContainsSwitch(swA.CoupledWith);
                    }
                }
                if ((item.AsObject is Track) && (item.Protection != null)) {
                    // Every flank item gets one decrement, including wish items, matching the one
                    // increment ActivateFlank gives each item whether or not it was thrown.
                    for (int index = 0; index < item.Protection.Count; index++) {
                        item.Protection[index].Item.Route--;
                    }
                }
            }

            // ItemsArray must not be empty. When the route ends on a track, the section beyond it
            // in the start signal's direction is told its status changed.
            if (route.ItemsArray[route.ItemsArray.Count - 1].AsObject is Track) {
                Track track = route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;

                if (route.StartSignal.SignalDirection == RenviRen.Direction.Left) {
                    if (track.sectionLeft != null) {
                        track.sectionLeft.StatusChanged();
                    }
                } else {
                    if (track.sectionRight != null) {
                        track.sectionRight.StatusChanged();
                    }
                }
            }

            // Balances the increment made by RevokeRoute or RevokeChainedRoute.
            simulation.RevokationCount--;
            route.StartSignal.WasProceed = false;

            // Left maps to vehicle direction 0 and anything else to 1, the same mapping SetRoute
            // uses when linking this track.
            simulation.TrackOfSignal(route.StartSignal).SetNext(null, (RenviRen.Vehicles.Direction)(route.StartSignal.SignalDirection == RenviRen.Direction.Left ? 0 : 1));

            if (route.ChainedTo != null) {
                RevokeChainedRoute(simulation, route.ChainedTo);
            }

        }

        /// <summary>
        /// Clearing EnabledForProceed at once makes FinalRouteCheckSet fail, so a pending proceed
        /// cannot be given. The release waits 120000 ms (two minutes) if the signal had shown
        /// proceed, otherwise 6000 ms. For example, a revoke at Now with WasProceed set is released
        /// at Now + 120 s.
        /// </summary>
        public static void RevokeRoute(Sim simulation, Route route) {
            route.StartSignal.EnabledForProceed = false;

            route.RevokeTarget =
                simulation.timer.Now.AddMilliseconds(route.StartSignal.WasProceed ? 120000 : 6000);

            simulation.RevokationCount++;
            object[] oThrow = {simulation, route};
            RevokeWithDelay RevokeWithDel = RevokeDelay;
            RouteTimeUp routeTimeUpDel = RouteRevokeTimeUp;
            DelayedDelegate delayedDelegate =
                new DelayedDelegate(RevokeWithDel, oThrow, routeTimeUpDel, oThrow);
            simulation.delayedDelegates.Add(delayedDelegate);
            // The RouteRevoked salary update is applied only when the signal had actually shown
            // proceed.
            if (route.StartSignal.WasProceed) {
                simulation.salary.Update(UI.Salary.SalaryValues.RouteRevoked);
            }
        }

        /// <summary>
        /// RevokeTarget is set to Now, so the condition is already met when it is first checked.
        /// Unlike RevokeRoute, EnabledForProceed is not cleared here.
        /// </summary>
        public static void RevokeChainedRoute(Sim simulation, Route route) {
            route.RevokeTarget = simulation.timer.Now;

            simulation.RevokationCount++;
            object[] oThrow = { simulation, route };
            RevokeWithDelay RevokeWithDel = RevokeDelay;
            RouteTimeUp routeTimeUpDel = RouteRevokeTimeUp;
            DelayedDelegate delayedDelegate =
                new DelayedDelegate(RevokeWithDel, oThrow, routeTimeUpDel, oThrow);
            simulation.delayedDelegates.Add(delayedDelegate);
            if (route.StartSignal.WasProceed) {
                simulation.salary.Update(UI.Salary.SalaryValues.RouteRevoked);
            }
        }

        /// <summary>
        /// The route must contain at least one track, because OccupiedTracks[0] is read. Any
        /// chained route is set recursively at the end, with its own salary update.
        /// </summary>
        public static void SetRoute(Sim simulation, Route route) {
            int delay = 0;
            Random rnd = new Random();

            // All tracks are counted before any switch work is queued.
            for (int index = route.Items.Length - 1; index >= 0; index--) {
                RouteItem item = route.Items[index];
                if (item.AsObject is Track) {
                    item.AsTrack.RouteCount++;
                }
            }

            // Walks from the last item to the first, so the switches farthest from the signal are
            // thrown first. Each switch adds 100–139 ms and each flank 250–499 ms. Example for
            // [protected track, S1, S2]: S2 at 0, S1 at 100–139 ms, the flank at 200–278 ms,
            // ending with delay at 450–777.
            for (int index = route.Items.Length - 1; index >= 0; index--) {
                RouteItem item = route.Items[index];
                if (item.AsObject is Switch) {
                    object[] oThrow = {route, item.AsSwitch, item.RequiredState};
                    ThrowSw throwRouteSwDel = ThrowRouteSwitch;
                    DelayedDelegate delayedDelegate =
                        new DelayedDelegate(throwRouteSwDel, oThrow,
                            simulation.timer.Now + TimeSpan.FromMilliseconds(delay));
                    simulation.delayedDelegates.Add(delayedDelegate);
                    delay += 100 + rnd.Next(40);
                }
                if (item.AsObject is Track) {
                    item.AsTrack.route = route;

                    if (item.Protection != null) {
                        // The flank switches are recorded on the track at once, not at the queued
                        // time; RevokeDelay clears them with ClearFlankSwitches.
                        item.AsTrack.AddFlankSwitch(item.Protection.Switches);

                        object[] oThrow = {route, item.Protection};
                        ActivateFl thFl = ActivateFlank;
                        DelayedDelegate delayedDelegate =
                            new DelayedDelegate(thFl, oThrow,
                                simulation.timer.Now + TimeSpan.FromMilliseconds(delay));
                        simulation.delayedDelegates.Add(delayedDelegate);
                        delay += 250 + rnd.Next(250);
                    }
                }
            }

            // Marks the first track in forward route order. Only that track gets
            // onFirstTrackOccupy, and every later track gets onNonFirstTrackOccupy.
            bool b = false;

            for (int index = 0; index < route.Items.Length; index++) {
                RouteItem item = route.Items[index];

                if (item.AsObject is Track) {

                    item.AsTrack.StartSignal = route.StartSignal;
                    item.AsTrack.simulation = simulation;

                    if (!b) {
                        item.AsTrack.onFirstTrackOccupy = TrackFirstOccupy;
                        b = true;
                    }
                    else {
                        item.AsTrack.onNonFirstTrackOccupy = TrackNonFirstOccupy;
                    }
                }
            }

            LockOppMovement lockOpposit = LockOppositeMovement;
            object[] oLock = { simulation, route };
            DelayedDelegate delayedDelLock =
                new DelayedDelegate(lockOpposit, oLock,
                    simulation.timer.Now + TimeSpan.FromMilliseconds(delay - 500 + rnd.Next(100)));
            simulation.delayedDelegates.Add(delayedDelLock);

            if (route.AutomaticBlockSection != null) {
                route.AutomaticBlockSection.DirectionFlag = route.StartSignal.SignalDirection;
            }
            // The route is attached before wait mode, which queues the final check that later
            // turns the signal to proceed.
            route.StartSignal.AttachRoute(route);

            PutRouteInWaitMode(simulation, route);

            System.Collections.Generic.List<Track> OccupiedTracks = new System.Collections.Generic.List
                <Track>();

            // Later tracks overwrite earlier ones, so HeadedTowards ends up as the last non-empty
            // value along the route for the signal's direction.
            foreach (RouteItem ri in route.Items) {
                if (ri.AsObject is Track) {
                    OccupiedTracks.Add(ri.AsTrack);

                    if (route.StartSignal.SignalDirection == RenviRen.Direction.Left) {
                        if ((ri.AsTrack.HeadedTowardsLeft != null) && (ri.AsTrack.HeadedTowardsLeft != "")) {
                            route.StartSignal.HeadedTowards = ri.AsTrack.HeadedTowardsLeft;
                        }
                    }
                    else {
                        if ((ri.AsTrack.HeadedTowardsRight != null) && (ri.AsTrack.HeadedTowardsRight != "")) {
                            route.StartSignal.HeadedTowards = ri.AsTrack.HeadedTowardsRight;
                        }
                    }
                }
            }

            Vehicles.Direction SettingDirection = (Vehicles.Direction)((route.StartSignal.SignalDirection == RenviRen.Direction.Left) ? 0 : 1);

            // Links each track to the next in route order, and the signal's own track to the first
            // route track, using the same direction mapping as RevokeDelay.
            for (int x = 0; x < OccupiedTracks.Count - 1; x++) {
                OccupiedTracks[x].SetNext(OccupiedTracks[x + 1], SettingDirection);
            }

            Track FirstTrackConcerningRoute = simulation.TrackOfSignal(route.StartSignal);
            FirstTrackConcerningRoute.SetNext(OccupiedTracks[0], SettingDirection);

            if (route.ChainedTo != null) {
                route.ChainedTo.Active = true;

                route.ChainedTo.StartSignal.SignalAspect = Signal.VisualAspect.Activated;
                SetRoute(simulation, route.ChainedTo);
            }

            simulation.salary.Update(UI.Salary.SalaryValues.RouteSet);
        }

        /// <summary>
        /// Drops each proceed aspect to its activated counterpart: Proceed to Activated,
        /// TurnedDownProceed to TurnedDownActivated and TurnedUpProceed to TurnedUpActivated. It
        /// then queues FinalSet behind FinalRouteCheckSet. EnabledForProceed is set so that the
        /// check can pass.
        /// </summary>
        public static void PutRouteInWaitMode(Sim simulation, Route route) {

            route.StartSignal.EnabledForProceed = true;

            if (route.StartSignal.SignalAspect == Signal.VisualAspect.Proceed) {
                route.StartSignal.SignalAspect = Signal.VisualAspect.Activated;
            }

            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed) {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedDownActivated;
            }

            if (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed) {
                route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedUpActivated;
            }

            object[] oCheckSw = {simulation, route};
            FinalRouteChkSt finalRouteChkStDel = FinalRouteCheckSet;
            FinalSt finalStDel = FinalSet;
            DelayedDelegate delayedDelegate =
                new DelayedDelegate(finalStDel, oCheckSw, finalRouteChkStDel, oCheckSw);
            simulation.delayedDelegates.Add(delayedDelegate);
        }

        /// <summary>
        /// Only the three activated aspects are promoted; any other aspect, such as one already
        /// reset to Normal, is left alone.
        /// </summary>
        private static void FinalSet(Sim simulation, Route route) {
            switch (route.StartSignal.SignalAspect) {
                case Signal.VisualAspect.Activated:
                    route.StartSignal.SignalAspect = Signal.VisualAspect.Proceed;
                    break;
                case Signal.VisualAspect.TurnedDownActivated:
                    route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedDownProceed;
                    break;
                case Signal.VisualAspect.TurnedUpActivated:
                    route.StartSignal.SignalAspect = Signal.VisualAspect.TurnedUpProceed;
                    break;
            }
        }

        /// <summary>
        /// Returns false at once when EnabledForProceed is cleared. Otherwise every item is checked
        /// without stopping early. A switch must be in its required real-life state and Locked, and
        /// a protected item's flank must be Ready. A track fails if it is occupied or if an
        /// adjacent asymmetrical section facing the signal's direction is occupied. For example, an
        /// occupied AsymmetricalLeft section blocks only a Left route.
        /// </summary>
        private static bool FinalRouteCheckSet(Sim simulation, Route route) {
            bool ok = true;
            if (route.StartSignal.EnabledForProceed) {
                foreach (RouteItem item in route.Items) {
                    if (item.AsObject is Switch) {
                        if (item.AsSwitch.SwitchStateRealLife == item.RequiredState) {
                            if (!item.AsSwitch.Locked) {
                                ok = false;
                            }
                        }
                        else {
                            ok = false;
                        }
                    }

                    RenviRen.Direction SigDirection = route.StartSignal.SignalDirection;

                    // Track occupancy and section checks are skipped while the signal is
                    // TurnedDownActivated.
                    if ((item.AsObject is Track) && (route.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated)) {
                        if (item.AsTrack.Occupied) {
                            ok = false;
                        }

                        SigDirection = route.StartSignal.SignalDirection;

                        if (item.AsTrack.sectionLeft != null) {

                            if ((item.AsTrack.sectionLeft.SymmetryType == Section.Symmetry.AsymmetricalLeft) && (SigDirection == RenviRen.Direction.Left) &&
                                item.AsTrack.sectionLeft.IsSectionOccupied) {
                                ok = false;
                            }
                            if ((item.AsTrack.sectionLeft.SymmetryType == Section.Symmetry.AsymmetricalRight) && (SigDirection == RenviRen.Direction.Right) &&
                                item.AsTrack.sectionLeft.IsSectionOccupied) {
                                ok = false;
                            }
                        }
                        if (item.AsTrack.sectionRight != null) {

                            if ((item.AsTrack.sectionRight.SymmetryType == Section.Symmetry.AsymmetricalLeft) && (SigDirection == RenviRen.Direction.Left) &&
                                item.AsTrack.sectionRight.IsSectionOccupied) {
                                ok = false;
                            }
                            if ((item.AsTrack.sectionRight.SymmetryType == Section.Symmetry.AsymmetricalRight) && (SigDirection == RenviRen.Direction.Right) &&
                                item.AsTrack.sectionRight.IsSectionOccupied) {
                                ok = false;
                            }
                        }
                    }
                    if (item.Protection != null) {
                        if (!item.Protection.Ready) {
                            ok = false;
                        }
                    }
                }
            }
            else {
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Sets every route track's direction to the start signal's direction; SetRoute queues this
        /// shortly before the last throw.
        /// </summary>
        private static void LockOppositeMovement(Sim simulation, Route route) {
            for (int index = 0; index < route.Items.Length; index++) {
                RouteItem item = route.Items[index];
                if (item.AsObject is Track) {
                    Track trackItem = item.AsTrack;
                    trackItem.direction = route.StartSignal.SignalDirection;
                }
            }
        }

        /// <summary>
        /// Works in two phases. First, a switch with Route 0, Occupancy 0 and a different real-life
        /// state is set moving (GoingToNormal or GoingToReverse), and its coupled partner is
        /// checked the same way. Then an unlocked switch gets the new CommandedState and Route++,
        /// as does an unlocked partner. States other than Normal and Reverse do nothing.
        /// </summary>
        public static void ThrowSwitch(Switch sw, Switch.State state) {
            if (state == Switch.State.Normal) {
                if ((sw.Route == 0) && (sw.Occupancy == 0) && (sw.SwitchStateRealLife != Switch.State.Normal)) {
                    sw.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
                if ((sw.CoupledWith != null) && (sw.CoupledWith.Route == 0) && (sw.CoupledWith.Occupancy == 0) &&
                    (sw.CoupledWith.SwitchStateRealLife != Switch.State.Normal)) {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
            }
            if (state == Switch.State.Reverse) {
                if ((sw.Route == 0) && (sw.Occupancy == 0) && (sw.SwitchStateRealLife != Switch.State.Reverse)) {
                    sw.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
                if ((sw.CoupledWith != null) && (sw.CoupledWith.Route == 0) && (sw.CoupledWith.Occupancy == 0) &&
                    (sw.CoupledWith.SwitchStateRealLife != Switch.State.Reverse)) {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
            }

            if ((state == Switch.State.Normal) && !sw.Locked) {
                // SuppressSound is raised during the assignment only when the commanded state is
                // already the target; for the coupled partner it is always raised.
                sw.SuppressSound = (Switch.State.Normal == sw.CommandedState);
                sw.CommandedState = Switch.State.Normal;
                sw.SuppressSound = false;
                sw.Route++;

                if ((sw.CoupledWith != null) && !(sw.CoupledWith.Locked)) {
                    sw.CoupledWith.SuppressSound = true;
                    sw.CoupledWith.CommandedState = Switch.State.Normal;
                    sw.CoupledWith.Route++;
                    sw.CoupledWith.SuppressSound = false;
                }
            }
            if ((state == Switch.State.Reverse) && !sw.Locked) {
                sw.SuppressSound = (Switch.State.Reverse == sw.CommandedState);
                sw.CommandedState = Switch.State.Reverse;
                sw.SuppressSound = false;
                sw.Route++;
                
                if ((sw.CoupledWith != null) && !(sw.CoupledWith.Locked)) {
                    sw.CoupledWith.SuppressSound = true;
                    sw.CoupledWith.CommandedState = Switch.State.Reverse;
                    sw.CoupledWith.Route++;
                    sw.CoupledWith.SuppressSound = false;
                }
            }
        }

        /// <summary>
        /// Like ThrowSwitch, except that Route is raised even when the switch is Locked, and the
        /// coupled partner's Route is not raised. RevokeDelay relies on exactly one increment per
        /// call.
        /// </summary>
        public static void ThrowRouteSwitch(Route route, Switch sw, Switch.State state) {
            if (state == Switch.State.Normal) {
                if ((sw.Route == 0) && (sw.Occupancy == 0) && (sw.SwitchStateRealLife != Switch.State.Normal)) {
                    sw.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
                if ((sw.CoupledWith != null) && (sw.CoupledWith.Route == 0) && (sw.CoupledWith.Occupancy == 0) &&
                    (sw.CoupledWith.SwitchStateRealLife != Switch.State.Normal)) {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
            }
            if (state == Switch.State.Reverse) {
                if ((sw.Route == 0) && (sw.Occupancy == 0) && (sw.SwitchStateRealLife != Switch.State.Reverse)) {
                    sw.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
                if ((sw.CoupledWith != null) && (sw.CoupledWith.Route == 0) && (sw.CoupledWith.Occupancy == 0) &&
                    (sw.CoupledWith.SwitchStateRealLife != Switch.State.Reverse)) {
                    sw.CoupledWith.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
            }

            if (state == Switch.State.Normal) {
                if (!sw.Locked) {
                    sw.SuppressSound = (Switch.State.Normal == sw.CommandedState);
                    sw.CommandedState = Switch.State.Normal;
                    sw.SuppressSound = false;

                    if ((sw.CoupledWith != null) && !(sw.CoupledWith.Locked)) {
                        sw.CoupledWith.SuppressSound = true;
                        sw.CoupledWith.CommandedState = Switch.State.Normal;
                        sw.CoupledWith.SuppressSound = false;
                    }
                }
                sw.Route++;
            }
            if (state == Switch.State.Reverse) {
                if (!sw.Locked) {
                    sw.SuppressSound = (Switch.State.Reverse == sw.CommandedState);
                    sw.CommandedState = Switch.State.Reverse;
                    sw.SuppressSound = false;

                    if ((sw.CoupledWith != null) && !(sw.CoupledWith.Locked)) {
                        sw.CoupledWith.SuppressSound = true;
                        sw.CoupledWith.CommandedState = Switch.State.Reverse;
                        sw.CoupledWith.SuppressSound = false;
                    }
                }
                sw.Route++;
            }
        }

        /// <summary>
        /// Every item ends with exactly one Route increment. Non-wish items are always thrown. A
        /// wish item is thrown only when it is unlocked and commanded elsewhere; otherwise only its
        /// count is raised.
        /// </summary>
        public static void ActivateFlank(Route route, Flank flank) {
            for (int index = 0; index < flank.Count; index++) {
                FlankItem item = flank[index];

                if (!item.Wish) {
                    ThrowRouteSwitch(route, item.Item, item.RequiredState);
                }
                else {
                    if ((!item.Item.Locked) && (item.Item.CommandedState != item.RequiredState)) {
                        ThrowRouteSwitch(route, item.Item, item.RequiredState);
                    }
                    else {
                        item.Item.Route++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null unless the end button is in simulation.endbuttons. Active signals are tried
        /// in order, and the first route that passes the filters wins.
        /// </summary>
        public static Route FindRoute(Sim simulation, EndButton endbutton) {
            Route route = null;

            int index = simulation.endbuttons.IndexOf(endbutton);

            if ((index >= 0) && (index < simulation.endbuttons.Count)) {
                foreach (Signal signal in simulation.activeSignals) {
                    Route r = simulation.routeList.FindRoute(signal, endbutton);
                    if (r != null) {
                        bool fail = false;
                        bool blueFail = false;
                        bool turnedUpFail = false;

                        // A TurnedUpActivated signal only accepts fleetable routes.
                        if ((r.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated) && (!r.Fleetable)) {
                            turnedUpFail = true;
                        }

                        // Red buttons, and black or blue buttons in dark territory, only accept a
                        // signal that is TurnedDownActivated.
                        if (((endbutton.ButtonType == EndButton.Type.Red) || (endbutton.ButtonType == EndButton.Type.RedDown) || (endbutton.ButtonType == EndButton.Type.RedUp))) {
                            if (r.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated) {
                                fail = true;
                            }
                        }

                        if (endbutton.DarkTerritory) {
                            if (((endbutton.ButtonType == EndButton.Type.Black) || (endbutton.ButtonType == EndButton.Type.BlackDown) || (endbutton.ButtonType == EndButton.Type.BlackUp) || (endbutton.ButtonType == EndButton.Type.BlueDown) || (endbutton.ButtonType == EndButton.Type.BlueUp))) {
                                if (r.StartSignal.SignalAspect != Signal.VisualAspect.TurnedDownActivated) {
                                    blueFail = true;
                                }
                            }
                        }

                        if (fail || blueFail || turnedUpFail) {
                            continue;
                        }

                        route = r;
                        if (simulation.Console != null) {
                            simulation.Console.Write("Found Route: ", Common.Debug.Severity.Debug);
                            simulation.Console.Write(route.HoverText, Common.Debug.Severity.Debug);
                        }
                        break;
                    }
                    if (simulation.Console != null) {
                        simulation.Console.Write("No Settable Routes Found!", Common.Debug.Severity.Nonsense);
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// Called when the route's first track is occupied. A TurnedUpProceed signal keeps its
        /// route attached and drops to TurnedUp; the other proceed aspects drop to their resting
        /// aspects.
        /// </summary>
        public static void TrackFirstOccupy(Signal signal) {
            if (signal.SignalAspect != Signal.VisualAspect.TurnedUpProceed) {
                // The aspect is tested before the changes below, since the TurnedUpProceed case is
                // rewritten to TurnedUp just afterwards.
                signal.DetachRoute();
            }
            if (signal.SignalAspect == Signal.VisualAspect.TurnedDownProceed) {
                signal.SignalAspect = Signal.VisualAspect.TurnedDown;
            }
            if (signal.SignalAspect == Signal.VisualAspect.TurnedUpProceed) {
                signal.SignalAspect = Signal.VisualAspect.TurnedUp;
            }
            if (signal.SignalAspect == Signal.VisualAspect.Proceed) {
                signal.SignalAspect = Signal.VisualAspect.Normal;
            }
            signal.EnabledForProceed = false;
            signal.WasProceed = false;
        }

        /// <summary>
        /// Does nothing without an attached route. Out-of-sequence occupancy sends the route back
        /// to wait mode, so the signal drops to an activated aspect and waits for a new final
        /// check.
        /// </summary>
        public static void TrackNonFirstOccupy(Sim simulation, Signal signal, Track track) {
            if (signal.AttachedRoute != null) {
                if (simulation.OutOfSequence(signal, track)) {
                    PutRouteInWaitMode(simulation, signal.AttachedRoute);
                }

                // A TurnedUpActivated signal is re-enabled for proceed whenever a later track is
                // occupied.
                if (signal.AttachedRoute.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated) {
                    signal.AttachedRoute.StartSignal.EnabledForProceed = true;
                }
            }
            
        }
    }
}
