/*
 * A route is an ordered list of track and switch items running from a start signal to an end
 * button, with the switch positions it needs and optional flank protection on its tracks. The add
 * methods deduplicate items and draw each new one at once. The Highlight setter pushes its flag
 * into every item and then redraws the whole route on the simulation panel. While it redraws, it
 * commands switches to their stored states and occupies or frees tracks. Read-only helpers derive
 * a speed limit, hover text, a display name and an MD5 hash from the items. RoutesEnumerator walks
 * the live item list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using RenviRen.Simulation;
using Common.Debug;
using RenviRen.UI.Buttons;
using Common.Wrappers;
using System.ComponentModel;

namespace RenviRen.Routes
{
    public class Route : IEnumerable
    {

        #region Constructors
        public Route()
        {
            items = new List<RouteItem>();
        }

        /// <summary>
        /// Copies the signals, the simulation and a new list that holds the same RouteItem objects,
        /// so editing an item affects both routes. Chaining, fleetable, active and highlight keep
        /// their defaults, and maxSpeed returns to -1, so the speed is recalculated.
        /// </summary>
        public Route(Route route)
        {
            this.EndSignal = route.endSignal;
            this.startSignal = route.startSignal;
            this.simulation = route.simulation;
            this.items = new List<RouteItem>(route.items);
            this.revokeTarget = DateTime.MinValue;
        }
        #endregion

        #region Properties
  

        public DateTime RevokeTarget
        {
            get { return revokeTarget; }
            set { revokeTarget = value; }
        }

        public Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }

        public Signal StartSignal
        {
            get { return startSignal; }
            set { startSignal = value; }
        }

        public RouteItem[] Items
        {
            get { return items.ToArray(); }

        }

        public EndButton EndSignal
        {
            get { return endSignal; }
            set { endSignal = value; }
        }

        /// <summary>
        /// Computed on first read and cached. The -1 in maxSpeed marks "not yet computed".
        /// </summary>
        [Category("Properties"), Description("Lowest speed, in km/h of any item (switches and tracks) in the route.")]
        public int MaxSpeed
        {
            get
            {
                if (maxSpeed < 0)
                    maxSpeed = CalculatedMaxSpeed();

                return maxSpeed;
            }
        }

        /// <summary>
        /// Takes the minimum over track limits and the switch limit that matches each switch's
        /// required state; switches in any other state do not count. For example, an 80 track plus
        /// a switch set Reverse with SpeedReverse 40 gives 40. An empty route gives int.MaxValue.
        /// </summary>
        private int CalculatedMaxSpeed()
        {
            int retVal = int.MaxValue;
            foreach (RouteItem item in items)
            {
                if (item.AsObject is Track)
                    if (item.AsTrack.MaxSpeed < retVal)
                        retVal = item.AsTrack.MaxSpeed;

                if (item.AsObject is Switch)
                    switch (item.RequiredState)
                    {
                        case Switch.State.Normal:
                            if (item.AsSwitch.SpeedNormal < retVal)
                                retVal = item.AsSwitch.SpeedNormal;
                            break;
                        case Switch.State.Reverse:
                            if (item.AsSwitch.SpeedReverse < retVal)
                                retVal = item.AsSwitch.SpeedReverse;
                            break;
                    }
            }
            

            
            return retVal;
        }

        /// <summary>
        /// Both signals must be set, or this throws a NullReferenceException; the item count
        /// separates routes that share the same end points.
        /// </summary>
        public string UniqueName
        {
            get
            {
                return "S["+startSignal.Description+"]E["+endSignal.Number.ToString()+"] Items[" + items.Count.ToString() + "]"; 
            }
        }

        public override string ToString()
        {
            return startSignal.Description + " to " + endSignal.Number;
        }

        public Section AutomaticBlockSection
        {
            get { return automaticBlockSection; }
            set { automaticBlockSection = value; }
        }

        /// <summary>
        /// Finds the first track after the given item. If the item is not in the route, IndexOf
        /// gives -1, so the search starts at index 0 and returns the route's first track.
        /// </summary>
        public RouteItem NextTrack(RouteItem routeItem)
        {
            RouteItem retVal = null;
            int indx = items.IndexOf(routeItem);
            for (int i = indx + 1; i < items.Count; i++)
            {

                if (items[i].AsObject is Track)
                {
                    retVal = items[i];
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds one line per switch with its required position and one line per track with its
        /// flank, if any. The start and end lines frame these, and the fleetable status ends the
        /// text.
        /// </summary>
        public string HoverText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Start Signal Name: " + this.startSignal.Description);
                foreach (RouteItem item in this.items)
                {
                    if (item.AsObject is Switch)
                    {
                        sb.AppendLine("   Switch: " + ((Switch)item.AsSwitch).Description);
                        sb.AppendLine("      Position: " + item.RequiredState.ToString());
                    }
                    if (item.AsObject is Track)
                    {
                        sb.AppendLine("   Track: " + ((Track)item.AsTrack).Description);
                        if (item.Protection != null)
                            sb.AppendLine("      Flank: " + item.Protection.ToString());
                    }
                }
                sb.AppendLine("End Signal Number: " + this.endSignal.Number);
                sb.Append("");
                sb.Append(this.Fleetable ? "Fleetable" : "NOT Fleetable");
                
                return sb.ToString();
            }
        }

        /// <summary>
        /// Exposes the internal list itself, whereas Items returns a copy.
        /// </summary>
        public List<RouteItem> ItemsArray
        {
            get { return items; }
        }

        /// <summary>
        /// Setting this flags every item and then redraws every component, so even an unchanged
        /// value causes a full repaint.
        /// </summary>
        public bool Highlight
        {
            get { return hilight; }
            set
            {
                hilight = value;
                foreach (RouteItem item in items)
                    item.HiLit = hilight;
                
                DrawRouteComponents();
            }
        }

        /// <summary>
        /// Redrawing happens between LockPanel and UnlockPanel. The canvas is invalidated and
        /// updated only after all items and both buttons are drawn.
        /// </summary>
        private void DrawRouteComponents()
        {
            if (this.Simulation != null)
                this.Simulation.LockPanel();

            foreach (RouteItem item in items)
            {
                if (item.AsObject is Switch)
                    HiLit((Switch)item.AsSwitch);
                if (item.AsObject is Track)
                {
                    HiLit((Track)item.AsTrack);
                    // Flank protection follows the item's own HiLit flag, so it is shown only
                    // while the route is highlighted.
                    if (item.Protection != null)
                        if (item.HiLit)
                            item.Protection.Show();
                        else
                            item.Protection.Hide();

                }

            }

            if (this.StartSignal != null)
            {
                // Permissive start signals are left as they are drawn.
                if (this.StartSignal.IsPermissive == false)
                {
                    Object[] nn = new Object[] { "Signal", new Int((int)this.StartSignal.Type), this.StartSignal.SignalAspect.ToString() };
                    if (this.Highlight)
                    {
                        // The button bitmap is fetched only for its size, to place a coloured
                        // rectangle over the button. It is then disposed.
                        Bitmap n = (Bitmap)this.Simulation.rmSystem.GetObject(this.Simulation.startButtonTree.GetString(nn));
                        this.Simulation.DrawRect((Bitmap)this.Simulation.panel.canvas.Image, new Rectangle(this.StartSignal.Location, n.Size), 0x4555FF55u);
                        n.Dispose();
                    }
                    else
                        this.Simulation.DrawWithErase(nn, this.StartSignal.Location, this.Simulation.startButtonTree);
                }
            }

            if (endSignal != null)
            {
                Object[] nn = new Object[] { "EndButton", new Int((int)this.EndSignal.direction), this.EndSignal.ButtonType.ToString() };
                if (this.Highlight)
                {
                    Bitmap n = (Bitmap)this.Simulation.rmSystem.GetObject(this.Simulation.endButtonTree.GetString(nn));
                    this.Simulation.DrawRect((Bitmap)this.Simulation.panel.canvas.Image, new Rectangle(this.EndSignal.Location, n.Size), 0x88FF8888u);
                    n.Dispose();
                }
                else
                    this.Simulation.DrawWithErase(nn, this.EndSignal.Location, this.Simulation.endButtonTree);
            }

            if (this.Simulation != null)
            {
                this.Simulation.UnlockPanel();
                this.Simulation.panel.canvas.Invalidate();
                this.Simulation.panel.canvas.Update();
            }
        }

        /// <summary>
        /// Sound is suppressed while the switch is unlocked and commanded to the route's stored
        /// state. Afterwards it is left locked only while the route is highlighted.
        /// </summary>
        private void HiLit(Switch sw)
        {
            if (simulation != null)
            {
                sw.Locked = false;
                sw.SuppressSound = true;
                sw.CommandedState = this.StoredState(sw);
                sw.Locked = this.Highlight;
                sw.SuppressSound = false;
            }
        }

        /// <summary>
        /// Highlighting marks the track occupied and clearing it frees the track. The track image
        /// is then redrawn from its new panel state.
        /// </summary>
        private void HiLit(Track tk)
        {
            if (simulation != null)
            {
                if (hilight)
                   tk.Occupy();
                else
                    tk.Deoccupy();

                System.Object[] nn = new System.Object[] { "Track", tk.PanelState.ToString() };
                simulation.DrawWithErase(nn, tk.Location, this.simulation.trackTree);
            }
        }

        /// <summary>
        /// Matches by reference; a switch not in the route yields Normal.
        /// </summary>
        private Switch.State StoredState(Switch sw)
        {
            Switch.State retVal = Switch.State.Normal;
            foreach (RouteItem item in items)
                if ((item.AsObject is Switch) && ((Switch)item.AsSwitch == sw))
                {
                    retVal = item.RequiredState;
                    break;
                }
                    
            return retVal;
        }

        /// <summary>
        /// Tracks are considered the same when their Description is equal, so a second track with
        /// the same description is ignored.
        /// </summary>
        public void AddTrack(Track track)
        {
            if (ContainsTrack(track) == false)
            {
                items.Add(new RouteItem(track));
                this.HiLit(track);
            }
        }

        /// <summary>
        /// The index moves on only when nothing was removed, so matches next to each other are all
        /// removed. Tracks match by reference here, not by description.
        /// </summary>
        public void RemoveTrack(Track track)
        {
            for (int i = 0; i < items.Count;)
            {
                if (items[i].AsObject is Track)
                {
                    if (items[i].AsTrack == track)
                        items.Remove(items[i]);
                    else
                        ++i;
                }
                else
                    ++i;
            }            
        }
        public void RemoveSwitch(Switch switch_)
        {
            for (int i = 0; i < items.Count;)
            {
                if (items[i].AsObject is Switch)
                {
                    if (items[i].AsSwitch == switch_)
                        items.Remove(items[i]);
                    else
                        ++i;
                }
                else
                    ++i;
            }            
        }

        public void AddTrack(Track track, Flank protection)
        {
            if (ContainsTrack(track) == false)
            {
                items.Add(new RouteItem(track, protection));
                this.HiLit(track);
            }
        }

        /// <summary>
        /// A switch already present, matched by Number, keeps its place in the list. Only its
        /// required state is updated, and it is not redrawn.
        /// </summary>
        public void AddSwitch(Switch switch_, Switch.State state)
        {
            if (ContainsSwitch(switch_) == false)
            {
                items.Add(new RouteItem(switch_, state));
                this.HiLit(switch_);
            }
            else
            {
                foreach (RouteItem item in items)
                    if (item.AsSwitch == switch_)
                    {
                        item.RequiredState = state;
                        break; 
                    }
            }
        }

        private Boolean Contains(Object obj)
        {
            bool retVal = false;

            foreach (RouteItem item in items)
            {
                if (item.AsObject == obj)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        public bool ContainsSwitch(Switch sw)
        {
            bool retVal = false;

            foreach (RouteItem item in items)
            {
                if ((item.AsObject is Switch) && (item.AsSwitch.Number == sw.Number))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Concatenates the start number, the end number and each item's String, encodes the result
        /// as ASCII and returns the MD5 digest as uppercase hex. The 16-byte digest therefore
        /// always gives 32 characters. Reordering the items changes the hash.
        /// </summary>
        public string Hash
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.StartSignal.Number);
                sb.Append(this.EndSignal.Number);
                foreach (RouteItem item in Items)
                {
                    sb.Append(item.String);
                }
                
                byte[] unicodeText = Encoding.ASCII.GetBytes(sb.ToString());
                System.Security.Cryptography.MD5CryptoServiceProvider hashOption = new System.Security.Cryptography.MD5CryptoServiceProvider();
                {
                    byte[] result = hashOption.ComputeHash(unicodeText);
                    StringBuilder sba = new StringBuilder(result.Length);
                    for (int i = 0; i < result.Length; i++)
                        sba.Append(result[i].ToString("X2"));

                    return sba.ToString();
                }

            }
        }

        /// <summary>
        /// Tracks match by Description and switches by Number, the same keys the Contains checks
        /// use.
        /// </summary>
        public RouteItem Find(Track tk)
        {
            RouteItem retVal = null;
            foreach (RouteItem item in items)
                if ((item.AsObject is Track) && (item.AsTrack.Description == tk.Description))
                {
                    retVal = item;
                    break;
                }

            return retVal;
        }

        public RouteItem Find(Switch sw)
        {
            RouteItem retVal = null;
            foreach (RouteItem item in items)
                if ((item.AsObject is Switch) && (item.AsSwitch.Number == sw.Number))
                {
                    retVal = item;
                    break;
                }

            return retVal;
        }

        public bool Fleetable
        {
            get { return fleetable; }
            set { fleetable = value; }
        }

        public string ChainedName
        {
            get { return chainedName; }
            set { chainedName = value; }
        }

        public Route ChainedTo
        {
            get { return chainedTo; }
            set { chainedTo = value; }
        }

        #endregion

        #region testing
        private bool ContainsTrack(Track tk)
        {
            bool retVal = false;

            foreach (RouteItem item in items)
            {
                if ((item.AsObject is Track) && (item.AsTrack.Description == tk.Description))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new RoutesEnumerator(items);

        }

        #endregion

        #region private members

        private Signal startSignal;
        private EndButton endSignal;
        private List<RouteItem> items;
        private Sim simulation;
        private bool hilight;
        private int maxSpeed = -1;
        private Route chainedTo;
        private string chainedName;
        private bool fleetable;
        private DateTime revokeTarget;
        private Section automaticBlockSection;

        private bool active;

        #endregion

    }

    /// <summary>
    /// Walks the route's live list with a 1-based position, where 0 means "before the first item".
    /// With two items, MoveNext gives 1 (true), 2 (true), then 3 (false).
    /// </summary>
    public class RoutesEnumerator : IEnumerator
    {
            private int index = 0;
            private List<RouteItem> items;

            public RoutesEnumerator(List<RouteItem> items)
            {
                this.items = items;
            }

            #region IEnumerator Members

            public void Reset()
            {
                index = 0;
            }

	        public bool MoveNext()
	        {
		        index++;
                // The list is not copied, so items added or removed during enumeration change
                // where it stops.
                if (index > items.Count)
                    return false;
                else
                    return true;
            }

            public object Current
            {
                get 
                {
                    // Reading Current before the first MoveNext, or after MoveNext has returned
                    // false, throws.
                    if (index < 1)
                       throw new InvalidOperationException();
                    if (index > items.Count)
                       throw new InvalidOperationException();

                    return (items[index - 1]);    
                }
            }

#endregion

    }
}
