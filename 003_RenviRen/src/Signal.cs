/*
 * Keeps the state of one panel signal: its aspect, which Press, Pull, TurnUp, TurnDown and
 * TurnNormal change through the SignalAspect setter. That setter allows only certain transitions
 * and raises the matching events for listeners. A permissive signal ignores that stored state and
 * derives Proceed or Normal from its registered tracks. A heavy sign is active when any registered
 * trigger signal reports that a driver should expect stop. Attaching a route sets the target
 * speed, and the TurnedUp transition re-activates that route through Interlocking.SetRoute with
 * the stored simulation. A lock counter, a danger label toggled and reported through
 * onWarningChange, and sound streams looked up by name complete the state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common;
using Common.Helpers;
using RenviRen.Routes;
using RenviRen.UI;
using System.IO;
using System.Resources;
using RenviRen.Simulation;
using Route = RenviRen.Routes.Route;

namespace RenviRen
{
    public class Signal
    {
        /// <summary>
        /// When true, SignalAspect is computed from PermissiveTracks and the setter leaves the
        /// stored aspect untouched, and DetachRoute keeps the target speed.
        /// </summary>
        private bool isPermissive;
        /// <summary>
        /// Created on first access through PermissiveTracks, so callers of that property never see
        /// null.
        /// </summary>
        private List<Track> permissiveTracks;

        public bool IsPermissive
        {
            get { return isPermissive; }
            set { isPermissive = value; }
        }

        private List<Track> PermissiveTracks
        {
            get
            {
                if (permissiveTracks == null)
                {
                    permissiveTracks = new List<Track>();
                }
                return permissiveTracks;
            }
        }

        /// <summary>
        /// Adds a track only once, with duplicates detected by List.Contains and so by the track's
        /// equality. Every added track must face this signal's direction or be neutral, and be
        /// unoccupied, for a permissive signal to show proceed.
        /// </summary>
        public void AddPermissiveTrack(Track track)
        {
            if (!PermissiveTracks.Contains(track))
            {
                PermissiveTracks.Add(track);
            }
        }

        /// <summary>
        /// Non-null while a danger label is shown; Warning toggles it between a new DangerLabel and
        /// null, and HasDangerLabel reports it.
        /// </summary>
        public DangerLabel label;

        public bool HasDangerLabel()
        {
            return !(label == null);
        }

        /// <summary>
        /// Signals whose state drives this signal's heavy sign. It stays null until AddHeavyTrigger
        /// first runs, which is why HeavySignActive and HasHeavySign test for null.
        /// </summary>
        private List<Signal> heavyTriggers;
        private List<Signal> HeavyTriggers
        {
            get { return heavyTriggers; }
        }

        /// <summary>
        /// Adding the same signal twice keeps one entry.
        /// </summary>
        public void AddHeavyTrigger(Signal trigger)
        {
            if (heavyTriggers == null)
            {
                heavyTriggers = new List<Signal>();
            }
            if (!HeavyTriggers.Contains(trigger))
            {
                HeavyTriggers.Add(trigger);
            }
        }

        /// <summary>
        /// The constructor replaces Any with Up or Down, so it is never left as Any. LabelLocation
        /// uses its name to pick offset keys.
        /// </summary>
        public DangerLabel.OrientationType labelOrientation;
        /// <summary>
        /// Passed to Interlocking.SetRoute when a signal at TurnedUpProceed is asked for TurnedUp
        /// in the aspect setter.
        /// </summary>
        public RenviRen.Simulation.Sim simulation;
        private RenviRen.Routes.Route route;

        /// <summary>
        /// True as soon as one trigger expects a stop, and false with no triggers registered.
        /// Example: trigger A at Proceed and trigger B at TurnedDownProceed give true, because B
        /// counts as expecting stop.
        /// </summary>
        public bool HeavySignActive
        {
            get
            {
                bool b = false;
                if (HeavyTriggers != null)
                {
                    foreach (Signal s in HeavyTriggers)
                    {
                        if (s.IsDriverShouldExpectStop)
                        {
                            b = true;
                            break;
                        }
                    }
                }
                else
                {
                    b = false;
                }
                return b;
            }
        }

        /// <summary>
        /// Tells only whether any triggers are registered, whatever their aspects, unlike
        /// HeavySignActive.
        /// </summary>
        public bool HasHeavySign
        {
            get
            {
                return (HeavyTriggers != null && HeavyTriggers.Count > 0);
            }
        }

        #region enums

        /// <summary>
        /// Three families (plain, turned down and turned up), each with a rest, an activated and a
        /// proceed member. The setter lets a proceed member follow only the activated member of the
        /// same family.
        /// </summary>
        public enum VisualAspect
        {
            /// <summary>
            /// červená
            /// </summary>
            Normal = 0x00,

            /// <summary>
            /// volno s očekáváním stůj NA
            /// </summary>
            Activated = 0x01,

            /// <summary>
            /// zelená
            /// </summary>
            Proceed = 0x02,

            TurnedDown = 0x03,

            TurnedDownActivated = 0x04,

            TurnedDownProceed = 0x05,

            /// <summary>
            /// volno jdoucí vlak
            /// </summary>
            TurnedUp = 0x06,

            TurnedUpProceed = 0x07,

            TurnedUpActivated = 0x08,
        }

        /// <summary>
        /// The Left-prefixed types make SignalDirection return Direction.Right, and all others
        /// Direction.Left.
        /// </summary>
        public enum SignalType
        {
            /// <summary>
            /// opačná
            /// </summary>
            Left = 0x00,

            /// <summary>
            /// stejná
            /// </summary>
            Right = 0x01,

            RightUp = 0x02,

            LeftUp = 0x03,

            RightDown = 0x04,

            LeftDown = 0x05,
        }

        #endregion

        #region constructor and atributes


        public Signal(
            int number,
            Point location,
            SignalType type,
            Boolean allowUp,
            string description,
            DangerLabel.OrientationType labelOrientation,
            double VisibleAt,
            Boolean canSeeHeadedTowards,
            ResourceManager rm,
            Common.Helpers.XMLTree soundTree)
        {
            this.location = location;
            this.number = number;
            this.description = description;
            this.type = type;
            allowup = allowUp;
            this.VisibleAt = VisibleAt;
            this.labelOrientation = labelOrientation;
            // Any is resolved once here by a random draw. r.Next(1000) gives 0 to 999, and 501 to
            // 999 choose Up, so Up comes out for 499 of 1000 values and Down for 501.
            if (this.labelOrientation == DangerLabel.OrientationType.Any)
            {
                Random r = new Random();
                int x = r.Next(1000);
                this.labelOrientation = (x > 500 ? DangerLabel.OrientationType.Up : DangerLabel.OrientationType.Down);
            }
            this.CanSeeHeadedTowards = canSeeHeadedTowards;
            this.rm = rm;
            this.soundTree = soundTree;
            // A signal starts at Normal, with no route and a target speed of zero.
            visualaspect = VisualAspect.Normal;
            
        }

        #endregion

        #region blocking

        /// <summary>
        /// Counts locks rather than holding a flag: two Lock calls need two Unlock calls before
        /// Locked turns false, and Unlock on zero stays at zero.
        /// </summary>
        private int locked;
        /// <summary>
        /// If this signal is locked by some track. This signal cannot be cleared, until it is unlocked (the route will be broken so).
        /// </summary>
        public Boolean Locked { get { return (locked>0); } }

        /// <summary>
        /// Locks the signal (increments locked count)
        /// </summary>
        public void Lock() { locked++; }

        /// <summary>
        /// Unlocks the signal (decrements locked count)
        /// </summary>
        public void Unlock() { locked--; if (locked < 0) locked = 0; }

        private bool enabledForProceed;
        public bool EnabledForProceed { get { return enabledForProceed; } set { enabledForProceed = value; } }

        /// <summary>
        /// Set only by the constructor; TurnUp does nothing while it is false.
        /// </summary>
        private Boolean allowup;
        public Boolean AllowedUp { get { return allowup; } }

        /// <summary>
        /// Visual signal aspect.
        /// </summary>
        private VisualAspect visualaspect;

        /// <summary>
        /// Visual aspect. May be different from enablesdriveraspect, if the signal is forced to another aspect (e.g. by other track section)
        /// </summary>
        public VisualAspect SignalAspect
        {
            get
            {
                // In permissive mode the stored aspect is bypassed, so Press, TurnUp and the other
                // commands cannot change what a permissive signal shows.
                if (IsPermissive)
                {
                    Boolean all = true;
                    Boolean occ = false;
                    foreach (Track t in PermissiveTracks)
                    {
                        // A track facing the other way ends the scan as not allowed. Occupancy is
                        // checked only for tracks that passed the direction test.
                        if (t.direction == Direction.Neutral || t.direction == this.SignalDirection)
                        { }
                        else { all = false; break; }
                        if (t.Occupied) { occ = true; break; }
                    }
                    // Example: a free neutral track plus a free same-direction track give Proceed,
                    // while adding one occupied or one opposite-direction track gives Normal. An
                    // empty track list gives Proceed.
                    if (all && !occ)
                    {
                        return VisualAspect.Proceed;
                    }
                    else
                    {
                        return VisualAspect.Normal;
                    }
                }
                else
                {
                    return visualaspect;
                }
            }
            // Requests are filtered against the current aspect, and a request that is not a
            // permitted transition is dropped without notice. A permissive signal never stores
            // anything.
            set
            {
                if (!IsPermissive)
                {
                    switch (value)
                    {
                        // Proceed is accepted only from Activated, so clearing needs a prior
                        // Press. WasProceed records that the signal has been cleared.
                        case VisualAspect.Proceed:
                            if (visualaspect == VisualAspect.Activated)
                            {
                                visualaspect = value;
                                onProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        case VisualAspect.TurnedUpProceed:
                            if (visualaspect == VisualAspect.TurnedUpActivated)
                            {
                                visualaspect = value;
                                onTurnUpProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        case VisualAspect.TurnedDownProceed:
                            if (visualaspect == VisualAspect.TurnedDownActivated)
                            {
                                visualaspect = value;
                                onTurnDownProceed(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        // At most one of these checks matches, because after the first assignment
                        // the aspect is already Normal. OnStop is raised even when the aspect was
                        // Normal already.
                        case VisualAspect.Normal:
                            if (visualaspect == VisualAspect.Proceed)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDown)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedUp)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDownProceed)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            // Leaving TurnedUpProceed raises OnTurnNormal instead of OnNormal and
                            // also sets WasProceed.
                            if (visualaspect == VisualAspect.TurnedUpProceed)
                            {
                                visualaspect = value;
                                onTurnNormal(new EventArgs());
                                WasProceed = true;
                            }
                            if (visualaspect == VisualAspect.Activated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedDownActivated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            if (visualaspect == VisualAspect.TurnedUpActivated)
                            {
                                visualaspect = value;
                                onNormal(new EventArgs());
                            }
                            onStop(new EventArgs());
                            break;
                        // TurnedDown is reached only by dropping back from TurnedDownProceed, and
                        // that raises both the turn-down normal and stop events.
                        case VisualAspect.TurnedDown:
                            if (visualaspect == VisualAspect.TurnedDownProceed)
                            {
                                visualaspect = value;
                                onTurnDownNormal(new EventArgs());
                                onStop(new EventArgs());
                                WasProceed = true;
                            }
                            break;
                        // This branch raises the turn-up normal and stop events, then puts the
                        // aspect back to TurnedUpProceed. It then re-activates the attached route
                        // and sets it again through Interlocking with the stored simulation, so
                        // route and simulation must already be assigned.
                        case VisualAspect.TurnedUp:
                            if (visualaspect == VisualAspect.TurnedUpProceed)
                            {
                                visualaspect = value;
                                onTurnUpNormal(new EventArgs());
                                onStop(new EventArgs());
                                visualaspect = VisualAspect.TurnedUpProceed;
                                route.Active = true;
                                Interlocking.SetRoute(simulation, route);
                            }
                            break;
                        // From any proceed aspect this raises OnActivated. From other aspects,
                        // such as Normal during Press, the change raises no event.
                        case VisualAspect.Activated:
                            if (visualaspect == VisualAspect.TurnedDownProceed || visualaspect == VisualAspect.TurnedUpProceed || visualaspect == VisualAspect.Proceed)
                            {
                                visualaspect = value;
                                onActivated(new EventArgs());
                            }
                            else
                                visualaspect = value;
                            break;
                        // A TurnedUpActivated request is ignored while the signal shows plain
                        // Proceed.
                        case VisualAspect.TurnedUpActivated:
                            if (visualaspect != VisualAspect.Proceed)
                                visualaspect = value;
                            break;
                        // TurnedDownActivated and any other value not handled above are stored
                        // with no check and no event.
                        default:
                            visualaspect = value;
                            break;
                    }
                }

                // Runs after every assignment, permissive or not, so a signal that now shows stop
                // forgets its HeadedTowards text.
                if (IsStop)
                    HeadedTowards = null;
            }
        }

        /// <summary>
        /// Direction the signal is headed.
        /// </summary>
        public Direction SignalDirection
        {
            // Derived only from Type, with the Left types facing Direction.Right. The permissive
            // getter compares track directions with this value.
            get
            {
                if (Type == SignalType.Left || Type == SignalType.LeftUp || Type == SignalType.LeftDown)
                    return Direction.Right;
                else
                    return Direction.Left;
            }
        }

        /// <summary>
        /// Location of signal
        /// </summary>
        public Point Location
        {
            get { return location; }
        }

        /// <summary>
        /// If this signal is turned up.
        /// </summary>
        public bool TurnedUp { get { return (SignalAspect == Signal.VisualAspect.TurnedUpActivated || SignalAspect == Signal.VisualAspect.TurnedUp || SignalAspect == Signal.VisualAspect.TurnedUpProceed); } }

        /// <summary>
        /// If this signal is turned down.
        /// </summary>
        public bool TurnedDown { get { return (SignalAspect == Signal.VisualAspect.TurnedDownActivated || SignalAspect == Signal.VisualAspect.TurnedDown || SignalAspect == Signal.VisualAspect.TurnedDownProceed); } }

        /// <summary>
        /// If this signal is neither turned up nor turned down.
        /// </summary>
        public Boolean TurnedNormal { get { return (!TurnedDown && !TurnedUp); } }

        /// <summary>
        /// Attaches a route to this signal
        /// </summary>
        /// <param name="route">Route to be attached</param>
        public void AttachRoute(RenviRen.Routes.Route route)
        {
            // The target speed follows the route's maximum speed until DetachRoute.
            this.route = route;
            targetSpeed = route.MaxSpeed;
        }

        /// <summary>
        /// Detaches a route from this signal.
        /// </summary>
        public void DetachRoute()
        {
            // Deactivates the route before dropping it. A permissive signal keeps its last target
            // speed, and all others fall back to 0.
            if (route != null) { route.Active = false; }
            route = null;
            if (!isPermissive)
            {
                targetSpeed = 0;
            }
        }

        /// <summary>
        /// If this signal shows proceed
        /// </summary>
        public Boolean IsProceed { get { return (SignalAspect == VisualAspect.Proceed || SignalAspect == VisualAspect.TurnedDownProceed || SignalAspect == VisualAspect.TurnedUpProceed); } }

        /// <summary>
        /// If this signal shows stop
        /// </summary>
        public Boolean IsStop { get { return (!IsProceed); } }

        /// <summary>
        /// CanSeeHeadedTowards is only stored here, while HeadedTowards is cleared by the aspect
        /// setter whenever the signal ends up at stop.
        /// </summary>
        private Boolean canSeeHeadedTowards;
        private string headedTowards;
        public Boolean CanSeeHeadedTowards
        {
            get { return canSeeHeadedTowards; }
            set { canSeeHeadedTowards = value; }
        }
        public string HeadedTowards
        {
            get { return headedTowards; }
            set { headedTowards = value; }
        }
        /// <summary>
        /// Based on the next signal SignalAspect, returns the driver aspect.
        /// </summary>
        public bool IsDriverShouldExpectStop
        {
            // True unless the signal shows a proceed aspect other than TurnedDownProceed. So
            // Proceed and TurnedUpProceed give false, and TurnedDownProceed and every stop aspect
            // give true. Other signals read it through HeavySignActive.
            get
            {
                Boolean returned = true;
                if (IsProceed)
                    if (SignalAspect != VisualAspect.TurnedDownProceed)
                        returned = false;
                return returned;
            }
        }

        /// <summary>
        /// Returns the target speed for this signal
        /// </summary>
        public int TargetSpeed
        {
            get { return targetSpeed; }
        }

        /// <summary>
        /// Returns the attached route
        /// </summary>
        public RenviRen.Routes.Route AttachedRoute
        {
            get { return route; }
        }

        /// <summary>
        /// Set true by the aspect setter on entering a proceed aspect and on some exits from turned
        /// proceed aspects. Nothing in this class sets it back to false.
        /// </summary>
        private Boolean wasProceed;
        public Boolean WasProceed { get { return wasProceed; } set { wasProceed = value; } }

        #endregion

        #region Events

        /// <summary>
        /// Raised only through the protected on* methods below, each passing this signal as sender.
        /// Several aspect transitions raise two of them in a row.
        /// </summary>
        public event OnPress OnPress;
        public event OnPull OnPull;
        public event OnTurnUp OnTurnUp;
        public event OnTurnDown OnTurnDown;
        public event OnTurnNormal OnTurnNormal;
        public event OnTurnDownProceed OnTurnDownProceed;
        public event OnTurnUpProceed OnTurnUpProceed;
        public event OnProceed OnProceed;
        public event OnNormalDown OnTurnDownNormal;
        public event OnNormalUp OnTurnUpNormal;
        public event OnNormal OnNormal;
        public event OnActivated OnActivated;
        public event OnStop OnStop;

        #endregion

        private int number;
        private string description;
        private SignalType type;
        /// <summary>
        /// Copied from the attached route's MaxSpeed, and reset to 0 on detach for non-permissive
        /// signals.
        /// </summary>
        private int targetSpeed;
        /// <summary>
        /// This signal's location on the plan.
        /// </summary>
        private Point location;
        /// <summary>
        /// This signal's number.
        /// </summary>
        public int Number
        {
            get
            {
                return number;
            }
        }        
        /// <summary>
        /// This signal's description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// This signal's type.
        /// </summary>
        public SignalType Type { get { return type; } }

        /// <summary>
        /// Returns the description
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return description;
        }

        /// <summary>
        /// Presses the button on the signal
        /// </summary>
        public void Press()
        {
            // Ignored while the signal is turned up or down. From Normal, the press activates the
            // signal through the setter, which raises no event for that change. OnPress is raised
            // even when the signal was already Activated or at proceed.
            if (TurnedNormal)
            {
                if (SignalAspect == VisualAspect.Normal)
                {
                    this.SignalAspect = Signal.VisualAspect.Activated;
                }
                onPress(new EventArgs());
            }
        }

        /// <summary>
        /// Each sound property looks up a resource name in the sound tree and opens that resource
        /// through the ResourceManager on every read.
        /// </summary>
        public Stream PressSound
        {
            get
            {
                return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "Pressed"));
            }
        }

        public Stream PullSound
        {
            get
            {
                return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "Pulled"));
            }
        }
        public Stream TurnedDownSound
        {
            get
            {
                return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedDown"));
            }
        }
        public Stream TurnedMiddleSound
        {
            get
            {
                return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedMiddle"));
            }
        }
        public Stream TurnedUpSound
        {
            get
            {
                return rm.GetStream(soundTree.GetString("Sound", "SignalButton", "TurnedDown"));
            }
        }

        /// <summary>
        /// Pulls the button on the signal
        /// </summary>
        public void Pull()
        {
            // Dropping to Normal through the setter already raises OnStop, and this call raises it
            // once more. OnPull fires whether or not the aspect changed.
            if (SignalAspect != VisualAspect.Normal)
            {
                SignalAspect = VisualAspect.Normal;
                onStop(new EventArgs());
            }
            onPull(new EventArgs());
        }

        /// <summary>
        /// Turns the signal up
        /// </summary>
        public void TurnUp()
        {
            // Needs a signal that is neither turned up nor turned down and that allows turning up.
            // OnTurnUp fires even when the setter refuses TurnedUpActivated because the signal
            // shows Proceed.
            if (TurnedNormal && allowup)
            {
                SignalAspect = VisualAspect.TurnedUpActivated;
                onTurnUp(new EventArgs());
            }
        }

        /// <summary>
        /// Turns the signal down
        /// </summary>
        public void TurnDown()
        {
            // Only a plain Normal signal can be turned down, and TurnedDownActivated is stored by
            // the setter's default branch.
            if (TurnedNormal && SignalAspect == VisualAspect.Normal)
            {
                SignalAspect = VisualAspect.TurnedDownActivated;
                onTurnDown(new EventArgs());
            }
        }

        /// <summary>
        /// Turns the signal back to normal
        /// </summary>
        public void TurnNormal()
        {
            // The setter raises its own normal and stop events for the aspect being left, then
            // OnTurnNormal and OnStop are raised again here.
            if (!TurnedNormal)
            {
                SignalAspect = VisualAspect.Normal;
                onTurnNormal(new EventArgs());
                onStop(new EventArgs());
            }
        }

        #region OnSomething events

        /// <summary>
        /// Each raiser checks for subscribers first, so raising with no handler attached does
        /// nothing.
        /// </summary>
        protected virtual void onPress(EventArgs e)
        {
            if (OnPress != null) OnPress(this, e);
        }
        protected virtual void onPull(EventArgs e)
        {
            if (OnPull != null) OnPull(this, e);
        }

        protected virtual void onTurnUp(EventArgs e)
        {
            if (OnTurnUp != null) OnTurnUp(this, e);
        }

        protected virtual void onTurnDown(EventArgs e)
        {
            if (OnTurnDown != null) OnTurnDown(this, e);
        }
        protected virtual void onTurnNormal(EventArgs e)
        {
            if (OnTurnNormal != null) OnTurnNormal(this, e);
        }

        protected virtual void onProceed(EventArgs e)
        {
            if (OnProceed != null) OnProceed(this, e);
        }

        protected virtual void onTurnUpProceed(EventArgs e)
        {
            if (OnTurnUpProceed != null) OnTurnUpProceed(this, e);
        }

        protected virtual void onTurnDownProceed(EventArgs e)
        {
            if (OnTurnDownProceed != null) OnTurnDownProceed(this, e);
        }

        protected virtual void onNormal(EventArgs e)
        {
            if (OnNormal != null) OnNormal(this, e);
        }

        protected virtual void onTurnDownNormal(EventArgs e)
        {
            if (OnTurnDownNormal != null) OnTurnDownNormal(this, e);
        }

        protected virtual void onTurnUpNormal(EventArgs e)
        {
            if (OnTurnUpNormal != null) OnTurnUpNormal(this, e);
        }
        protected virtual void onActivated(EventArgs e)
        {
            if (OnActivated != null) OnActivated(this, e);
        }
        protected virtual void onStop(EventArgs e)
        {
            if (OnStop != null) OnStop(this, e);
        }

        #endregion



        /// <summary>
        /// Used only by the sound properties, which combine the two on each read.
        /// </summary>
        private ResourceManager rm;
        private Common.Helpers.XMLTree soundTree;
        /// <summary>
        /// Only stored and exposed here.
        /// </summary>
        private double visibleAt;
        public double VisibleAt
        {
            get { return visibleAt; }
            set { visibleAt = value; }
        }

        /// <summary>
        /// Raised by DrawLabel whenever Warning adds or removes the danger label.
        /// </summary>
        public event OnWarningChange onWarningChange;

        /// <summary>
        /// A first call creates a label with the resolved orientation and a second call removes it;
        /// listeners are notified both times.
        /// </summary>
        internal void Warning()
        {
            if (label == null)
            {
                label = new DangerLabel(DangerLabel.ItemType.Signal,labelOrientation);
                DrawLabel(new EventArgs());
            }
            else
            {
                label = null;
                DrawLabel(new EventArgs());
            }
        }

        protected virtual void DrawLabel(EventArgs eventArgs)
        {
            if (onWarningChange != null)
            {
                onWarningChange(this, eventArgs);
            }
        }

        /// <summary>
        /// Offsets come from the Signal section of the tree, with keys built from the orientation
        /// name, for example Up_X and Up_Y. A signal at (100, 50) with offsets 10 and -5 gets its
        /// label at (110, 45). Convert.ToInt32 throws FormatException on a non-numeric value and
        /// returns 0 for null.
        /// </summary>
        internal Point LabelLocation(XMLTree dangerLabelTree)
        {
            string x = labelOrientation.ToString() + "_X";
            string y = labelOrientation.ToString() + "_Y";
            string param = dangerLabelTree.GetString("Signal", x);
            int offsetX = Convert.ToInt32(param);
            string param2 = dangerLabelTree.GetString("Signal", y);
            int offsetY = Convert.ToInt32(param2);
            return new Point(offsetX + this.Location.X, offsetY + this.Location.Y);
        }
    }
}
