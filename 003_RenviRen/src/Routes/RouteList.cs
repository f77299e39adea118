/*
 * Keeps the interlocking's routes, loads them from XML and picks the route to set between a start
 * signal and an end button. FindRoute walks the list in order and returns the first inactive route
 * with matching ends that passes CheckRoute. CheckRoute tests the start signal, switch positions
 * and locks, flank protection, the automatic block section beyond the route and opposite movement.
 * Routes that fail are logged with their reasons. Loading resolves signals, switches, tracks and
 * flanks through the simulation, then links chained routes by hash once all routes are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using static RenviRen.Simulation.Interlocking;
using RenviRen.UI.Buttons;
using RenviRen.Simulation;

namespace RenviRen.Routes
{
    public class RouteList : IEnumerable
    {
        /// <summary>
        /// Routes in load order; this order decides which of several matching routes FindRoute
        /// returns.
        /// </summary>
        List<Route> routes;
        Sim simulation;
        public RouteList(Sim simulation) 
        {
            this.simulation = simulation;            
            routes = new List<Route>();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new RouteListEnumerator(routes);
        }
        /// <summary>
        /// Collects each condition separately so FindRoute can log every failing reason at once. It
        /// also stores the section beyond the last track in route.AutomaticBlockSection, so
        /// checking changes the route.
        /// </summary>
        RouteCheck CheckRoute(Route route)
        {
            RouteCheck result = new RouteCheck();
            result.lockedSwitches = new List<string>();
            result.switchesCheck = true;
            // Any of the three activated aspects counts, whichever way the signal is turned.
            result.startSignalActive = (route.StartSignal.SignalAspect == Signal.VisualAspect.Activated)
                || (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedUpActivated)
                || (route.StartSignal.SignalAspect == Signal.VisualAspect.TurnedDownActivated);
            result.flankingAvailable = true;            
            result.autoblocksectionProblem = false;

            foreach (RouteItem item in route.Items)
            {
                if (item.AsObject is Switch)
                {
                    Switch s = item.AsSwitch;
                    // A switch already commanded to the required position passes; one that must
                    // move passes only if unlocked. In both cases, a coupled switch that sits in
                    // another position and is locked fails the check.
                    if (s.CommandedState == item.RequiredState)
                    {
                        // &= true leaves the flag as it is, so a single failing switch keeps the
                        // whole check failed.
                        result.switchesCheck &= true;
                        if (s.CoupledWith != null)
                        {
                            if (s.CoupledWith.CommandedState != item.RequiredState)
                            {
                                if (s.CoupledWith.Locked == true)
                                {
                                    result.switchesCheck = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (s.Locked == false)
                        {
                            result.switchesCheck &= true;
                            if (s.CoupledWith != null)
                            {
                                if (s.CoupledWith.CommandedState != item.RequiredState)
                                {
                                    if (s.CoupledWith.Locked == true)
                                    {
                                        result.switchesCheck = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only switches locked in the wrong position are named in
                            // lockedSwitches.
                            result.switchesCheck = false;
                            result.lockedSwitches.Add(s.Description);
                        }
                    }
                }
                if (item.AsObject is Track)
                {
                    Track t = item.AsTrack;
                    if (item.Protection != null)
                    {
                        for (int j = 0; j < item.Protection.Count; j++)
                        {
                            // Entries with Wish set are ignored. A required flank element fails
                            // the check only when it is locked in a position other than the one
                            // the flank needs.
                            if (item.Protection[j].Wish == false)
                            {
                                if (item.Protection[j].Item.Locked == true)
                                {
                                    if ((item.Protection[j].Item.Locked) && (item.Protection[j].RequiredState != item.Protection[j].Item.CommandedState))
                                    {
                                        result.flankingAvailable = false;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // Only a route ending on a track is checked against its block section; the route needs
            // at least one item for this index.
            if (route.ItemsArray[route.ItemsArray.Count - 1].AsObject is Track)
            {
                Track endTrack = route.ItemsArray[route.ItemsArray.Count - 1].AsTrack;
                // The side beyond the end track follows the start signal's direction. For a left
                // route, the section must point left or be neutral, and a master section showing
                // right is also a problem. No section on that side is no problem, and |= false
                // keeps any earlier value.
                if (route.StartSignal.SignalDirection == Direction.Left)
                {
                    if (endTrack.sectionLeft != null)
                    {
                        route.AutomaticBlockSection = endTrack.sectionLeft;
                        if ((endTrack.sectionLeft.DirectionFlag == Direction.Left) || (endTrack.sectionLeft.DirectionFlag == Direction.Neutral))
                        {
                            result.autoblocksectionProblem |= false;
                        }
                        else
                        {
                            result.autoblocksectionProblem = true;
                        }
                        if (endTrack.sectionLeft.SectionType == RenviRen.Section.Type.Master)
                        {
                            if (endTrack.sectionLeft.VisualDirection == Direction.Right)
                            {
                                result.autoblocksectionProblem = true;
                            }
                        }
                    }
                    else
                    {
                        result.autoblocksectionProblem = false;
                    }
                }
                else
                {
                    // Mirror of the left case for right-running routes: the section must point
                    // right or be neutral, and a master section showing left is a problem.
                    if (endTrack.sectionRight != null)
                    {
                        route.AutomaticBlockSection = endTrack.sectionRight;
                        if ((route.AutomaticBlockSection.DirectionFlag == Direction.Right) || (endTrack.sectionRight.DirectionFlag == Direction.Neutral))
                        {
                            result.autoblocksectionProblem |= false;
                        }
                        else
                        {
                            result.autoblocksectionProblem = true;
                        }
                        if (endTrack.sectionRight.SectionType == RenviRen.Section.Type.Master)
                        {
                            if (endTrack.sectionRight.VisualDirection == Direction.Left)
                            {
                                result.autoblocksectionProblem = true;
                            }
                        }
                    }
                    else
                    {
                        result.autoblocksectionProblem = false;
                    }
                }

                // A passive section whose matching side is a wrong-line entry clears any problem
                // found above, overriding both direction tests.
                if (endTrack.Section(route.StartSignal.SignalDirection == Direction.Left ? RenviRen.Vehicles.Direction.Left : RenviRen.Vehicles.Direction.Right) != null)
                {
                    Section s = endTrack.Section(route.StartSignal.SignalDirection == Direction.Left ? RenviRen.Vehicles.Direction.Left : RenviRen.Vehicles.Direction.Right);
                    if (s.SectionType == RenviRen.Section.Type.Passive)
                    {
                        if (route.StartSignal.SignalDirection == Direction.Left ? s.Left.IsWrongLine : s.Right.IsWrongLine)
                        {
                            result.autoblocksectionProblem = false;
                        }
                    }
                }

            }
            // Opposite movement is reported when a track runs in a direction other than the
            // signal's or neutral. The loop stops at the first such track, and matching tracks
            // before it set the flag to false.
            for (int i = 0; i < route.Items.Length; i++)
            {
                RouteItem item = route.Items[i];
                if (item.AsObject is Track)
                {
                    if ((item.AsTrack.direction == route.StartSignal.SignalDirection) || (item.AsTrack.direction == Direction.Neutral))
                    {
                        result.oppositeMovement = false;
                    }
                    else
                    {
                        result.oppositeMovement = true;
                        break;
                    }
                }
            }
            return result;
         }

        /// <summary>
        /// Only routes not already active are considered, and the first that passes every check
        /// wins even if a later one would too. A failure is written to the console at debug level
        /// with one tag per failed condition; null is returned when nothing fits.
        /// </summary>
        public Route FindRoute(Signal startSignal, EndButton endSignal)
        {
            Route returnRoute = null;
            RouteCheck result;
            foreach (Route r in this)
            {
                if ((r.StartSignal == startSignal) && (r.EndSignal == endSignal) && (r.Active == false))
                {
                    result = CheckRoute(r);
                    if ((result.switchesCheck == true) && (result.startSignalActive == true) && (result.oppositeMovement == false) && (result.flankingAvailable == true) && (result.autoblocksectionProblem == false))
                    {
                        returnRoute = r;
                        break;
                    }
                    else
                    {
                        if (simulation.Console != null)
                        {
                            simulation.Console.Write("Route: " + r.Hash + " was not settable.", Common.Debug.Severity.Debug);
                            simulation.Console.Write("     Reasons: " + ((result.startSignalActive == false) ? " {Start Signal Not Active} " : "") + ((result.switchesCheck == false) ? "  {Some/All Switches Locked in Wrong Position} " : "") + ((result.oppositeMovement == true) ? "  {Some/All parts of route locked For Opposite Movement} " : "") + ((result.flankingAvailable == false) ? "  {Flanking Protection Not Entirely Available} " : "") + ((result.autoblocksectionProblem == true) ? "  {Automatic Block Section Has Wrong Direction} " : ""), Common.Debug.Severity.Debug);
                        }
                    }
                }
            }
            return returnRoute;
        }
        
        /// <summary>
        /// A null string is ignored. With the resolver cleared, the parser does not resolve
        /// external references while loading.
        /// </summary>
        public void LoadRoutes(string routeList)
        {
            if (routeList != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(routeList);
                loadFromXmlDoc(doc);
            }
        }

        public Route[] AsArray()
        {
            return routes.ToArray();
        }

        /// <summary>
        /// Same loading as LoadRoutes, reading the XML from a file path instead of a string.
        /// </summary>
        public void LoadRouteFile(string Filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Filename);
            loadFromXmlDoc(doc);
        }
        /// <summary>
        /// Each Route element needs StartSignalNumber, EndSignalNumber and Fleetable; ChainedTo is
        /// optional. Routes are appended, so loading twice keeps the earlier routes.
        /// </summary>
        private void loadFromXmlDoc(XmlDocument doc)
        {
            XmlNodeList routeNodes = doc.GetElementsByTagName("Route");
            foreach (XmlNode x in routeNodes)
            {
                Route r = new Route();
                r.StartSignal = simulation.SignalByNumber(Convert.ToInt32(x.Attributes["StartSignalNumber"].Value));
                r.EndSignal = this.simulation.EndButtonByNumber(Convert.ToInt32(x.Attributes["EndSignalNumber"].Value));

                // Only the exact text True makes a route fleetable; any other value, including
                // true, gives false.
                if (x.Attributes["Fleetable"].Value == "True")
                {
                    r.Fleetable = true;
                }
                else
                {
                    r.Fleetable = false;
                }

                XmlElement e = x as XmlElement;

                if (e.HasAttribute("ChainedTo"))
                {
                    r.ChainedName = x.Attributes["ChainedTo"].Value;
                }

                XmlNodeList itemNodes = x.ChildNodes;
                foreach (XmlNode route in itemNodes)
                {
                    // A switch item's text is the switch number, and Position is cast to
                    // Switch.State by its integer value.
                    if (route.Attributes["Type"].Value == "Switch")
                    {
                        r.AddSwitch(simulation.SwitchByNumber(Convert.ToInt32(route.InnerText)), (Switch.State)Convert.ToInt32(route.Attributes["Position"].Value));
                    }
                    if (route.Attributes["Type"].Value == "Track")
                    {
                        // A track with a Flank attribute is added only if one of the track's
                        // flanks has that hash; a flank name matching none drops the track from
                        // the route. A missing Flank attribute throws NullReferenceException on
                        // .Value, and the catch then adds the track without flank protection.
                        try
                        {
                            string flankName = route.Attributes["Flank"].Value;
                            Track track = simulation.TrackByDescription(route.InnerText);
                            List<Flank> flanks = simulation.flankList.FlanksOfTrack(track);
                            Flank flank = null;
                            foreach (Flank flankInMachine in flanks)
                            {
                                if (flankInMachine.Hash == flankName)
                                {
                                    flank = flankInMachine;
                                    break;
                                }
                            }                                
                            if (flank != null)
                            {
                                r.AddTrack(track, flank);
                            }
                        }
                        catch (NullReferenceException)
                        {
                            Track t = simulation.TrackByDescription(route.InnerText);
                            r.AddTrack(t);
                        }
                    }
                }
                routes.Add(r); 
            }
            // Chains are linked in a second pass so a route can name one loaded after it; an
            // unknown hash leaves ChainedTo null.
            foreach (Route x in routes)
            {
                if (x.ChainedName != null)
                {                    
                    Route y = RouteWithHash(x.ChainedName);
                    x.ChainedTo = y;
                }
            }
        }
        /// <summary>
        /// Linear search returning the first route with that hash, or null.
        /// </summary>
        private Route RouteWithHash(string hash)
        {
            int i = 0;
            Route result = null;
            for (i = 0; i < routes.Count; i++)
            {
                if (routes[i].Hash == hash)
                {
                    result = routes[i];
                    break;
                }
            }
            return result;
        }

    }

    /// <summary>
    /// Index-based enumerator over the route list it was given. It starts before the first element,
    /// and Reset returns it there.
    /// </summary>
    class RouteListEnumerator : IEnumerator
    {
        #region IEnumerator Members

        List<Route> routes;
        int current;

        public RouteListEnumerator(List<Route> routes)
        {
            this.routes = routes;
            current = -1;
        }

        /// <summary>
        /// Reading before MoveNext, or after MoveNext has returned false, throws
        /// InvalidOperationException.
        /// </summary>
        public object Current
        {
            get
            {
                if (current < 0)
                {
                    throw new InvalidOperationException("MoveNext() must be called first.");
                }
                else if (current > routes.Count - 1)
                {
                    throw new InvalidOperationException("Range exceeded.");
                }
                return routes[current];
            }
        }

        /// <summary>
        /// Advances first, then reports whether the new index is inside the list; an empty list
        /// returns false on the first call.
        /// </summary>
        public bool MoveNext()
        {
            current++;
            if (current > routes.Count - 1)
            {
                return false;
            }            
            return true;
        }

        public void Reset()
        {
            current = -1;
        }

        #endregion
    }

}
