/*
 * Models a panel key that sets a linked switch, and any switch coupled with it, to normal, reverse
 * or neutral. Changing State locks and commands the switch in the simulation, and for keys without
 * a send button it also drives the real-life switch position; keys with one wait for
 * SendButtonPress. For a coupled pair, moves are refused while a route holds or a train occupies
 * either switch, except turning to neutral or to the position already commanded. Only the key's
 * names, positions and state are serialized, and the linked switch is found again through
 * LinkedSwitchName.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Drawing;
using Common.Helpers;
using System.Resources;
using System.IO;

namespace RenviRen.UI.Buttons {
    [Serializable()]
    public class SwitchKey : ISerializable {
        public PanelForm panel;

        private bool hasSendButton;
        private bool danger = false;

        //== Constructor
        public SwitchKey(int x, int y, string linkedSwitchName, string description, Point lightLocation) {
            this.description = description;
            this.linkedSwitchName = linkedSwitchName;
            this.location = new Point(x, y);
            this.lightLocation = lightLocation;
        }

        /* = S = Return the description = S = */
        public override string ToString() {
            return (this.Description);
        }

        /* = S = Style information = S = */
        public static Bitmap[] bmps = new Bitmap[3];

        /* = S = Whether the switch key is in the form of danger or not = S = */
        public bool Danger {
            get { return danger; }
            // Always notifies, even when the value is unchanged, with SuppressSound true only
            // while the notification runs; the Events flag is not consulted here.
            set {
                danger = value;
                SuppressSound = true;
                OnStateChange(new System.EventArgs());
                SuppressSound = false;
            }
        }

        /// <summary>
        /// When false, State changes still move switches but onChange is not raised.
        /// </summary>
        private bool events = true;

        public bool Events {
            get { return events; }
            set { events = value; }
        }


        /* = S = Whether the switch key has a send button = S = */
        public bool HasSendButton {
            get { return hasSendButton; }
            set { hasSendButton = value; }
        }

        /* = E = Event handling = E = */
        private OnChange m;
        public event OnChange onChange {
            add { m += value; }
            remove { m -= value; }
        }

        /* = G = Getting and setting information = G = */
        public SwitchKeyState State {
            get { return state; }
            set {
                if (value != state) {
                    state = value;
                    if (LinkedSwitch != null) {
                        if (LinkedSwitch.CoupledWith != null) {
                            // For a coupled pair, a free move needs both switches unrouted and
                            // both of their tracks clear.
                            if (LinkedSwitch.Route == 0 && !LinkedSwitch.LinkedTrackOccupied && LinkedSwitch.CoupledWith.Route == 0 && !LinkedSwitch.CoupledWith.LinkedTrackOccupied) {
                                MoveSwitch();
                                if (!HasSendButton) MoveSwitchRealLife();
                            }
                            else if (((this.State == SwitchKeyState.Neutral) || ((this.State == SwitchKeyState.Normal) && (this.LinkedSwitch.CommandedState == Switch.State.Normal))) || ((this.State == SwitchKeyState.Reverse) && (LinkedSwitch.CommandedState == Switch.State.Reverse))) {
                                MoveSwitch();
                                if (!HasSendButton) MoveSwitchRealLife();
                            }
                        }
                        else {
                            // A single switch skips the route check here; MoveSwitch and
                            // MoveSwitchRealLife apply their own conditions.
                            MoveSwitch();
                            if (!HasSendButton) MoveSwitchRealLife();
                        }
                    }
                    // Raised whether or not LinkedSwitch is set.
                    if (events) OnStateChange(new EventArgs());
                }
            }
        }

        /// <summary>
        /// LinkedSwitch must be set. The real switch is driven only when no route holds it or its
        /// coupled partner (the key's own lock is what the send button carries out), and never for
        /// a key without a send button.
        /// </summary>
        public void SendButtonPress() {
            bool canMove = true;
            if (LinkedSwitch.CoupledWith != null) {
                canMove = LinkedSwitch.CoupledWith.Route == 0 && LinkedSwitch.Route == 0;
            }
            else {
                canMove = LinkedSwitch.Route == 0;
            }
            if (canMove && HasSendButton) MoveSwitchRealLife();
        }
        /// <summary>
        /// True when either switch of a coupled pair reports a disparity, and false when no switch
        /// is linked.
        /// </summary>
        public bool Disparity {
            get {
                if (LinkedSwitch != null) {
                    if (LinkedSwitch.CoupledWith != null) {
                        return LinkedSwitch.Disparity || LinkedSwitch.CoupledWith.Disparity;
                    }
                    else {
                        return LinkedSwitch.Disparity;
                    }
                }
                else return false;
            }
        }

        /// <summary>
        /// Each switch of a pair is started towards the key's position on its own, and only if it
        /// is unrouted, unoccupied and not already there. For example, a coupled partner already in
        /// Reverse is left alone while the main switch becomes GoingToReverse. Neutral drives
        /// nothing.
        /// </summary>
        private void MoveSwitchRealLife() {
            if (this.state == SwitchKeyState.Normal) {
                if ((this.LinkedSwitch.Route == 0) && (this.LinkedSwitch.Occupancy == 0) && (this.LinkedSwitch.SwitchStateRealLife != Switch.State.Normal)) {
                    this.LinkedSwitch.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
                if (((this.LinkedSwitch.CoupledWith != null) && (this.LinkedSwitch.CoupledWith.Route == 0)) && ((this.LinkedSwitch.CoupledWith.Occupancy == 0) && (this.LinkedSwitch.CoupledWith.SwitchStateRealLife != Switch.State.Normal))) {
                    this.LinkedSwitch.CoupledWith.SwitchStateRealLife = Switch.State.GoingToNormal;
                }
            }
            if (this.state == SwitchKeyState.Reverse) {
                if ((this.LinkedSwitch.Route == 0) && (this.LinkedSwitch.Occupancy == 0) && (this.LinkedSwitch.SwitchStateRealLife != Switch.State.Reverse)) {
                    this.LinkedSwitch.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
                if (((this.LinkedSwitch.CoupledWith != null) && (this.LinkedSwitch.CoupledWith.Route == 0)) && ((this.LinkedSwitch.CoupledWith.Occupancy == 0) && (this.LinkedSwitch.CoupledWith.SwitchStateRealLife != Switch.State.Reverse))) {
                    this.LinkedSwitch.CoupledWith.SwitchStateRealLife = Switch.State.GoingToReverse;
                }
            }
        }

        /// <summary>
        /// Leaving neutral locks the switch and commands the key's position. Because an already
        /// locked switch is skipped, going straight from Normal to Reverse changes no command, so
        /// the key has to pass through Neutral, which unlocks both switches.
        /// </summary>
        private void MoveSwitch() {
            if (state == SwitchKeyState.Normal && !LinkedSwitch.Locked) {
                LinkedSwitch.Locked = true;
                LinkedSwitch.CommandedState = Switch.State.Normal;
                if (LinkedSwitch.CoupledWith != null && !LinkedSwitch.CoupledWith.Locked) {
                    // The partner is commanded with its sound suppressed, then the flag is
                    // restored.
                    LinkedSwitch.CoupledWith.SuppressSound = true;
                    LinkedSwitch.CoupledWith.Locked = true;
                    LinkedSwitch.CoupledWith.CommandedState = Switch.State.Normal;
                    LinkedSwitch.CoupledWith.SuppressSound = false;
                }
            }
            if (state == SwitchKeyState.Reverse && !LinkedSwitch.Locked) {
                LinkedSwitch.Locked = true;
                LinkedSwitch.CommandedState = Switch.State.Reverse;
                if (LinkedSwitch.CoupledWith != null && !LinkedSwitch.CoupledWith.Locked) {
                    LinkedSwitch.CoupledWith.SuppressSound = true;
                    LinkedSwitch.CoupledWith.Locked = true;
                    LinkedSwitch.CoupledWith.CommandedState = Switch.State.Reverse;
                    LinkedSwitch.CoupledWith.SuppressSound = false;
                }
            }
            if (state == SwitchKeyState.Neutral) {
                
                LinkedSwitch.Locked = false;
                if (LinkedSwitch.CoupledWith != null) LinkedSwitch.CoupledWith.Locked = false;
            }
        }

        /// <summary>
        /// Gives "Neutral" or "NonNeutral", the same names used as the last path element of the two
        /// sound properties below.
        /// </summary>
        public string StateInNeutralTerms {
            get {
                if (this.State == SwitchKeyState.Neutral) return (SwitchKeyState.Neutral).ToString();
                else return "NonNeutral";
            }
        }

        /* = S = Sound information = S = */
        public static ResourceManager rm;
        public static XMLTree soundTree;
        /// <summary>
        /// The static rm and soundTree must both be set before this is read. The path Sound,
        /// SwitchKey, Neutral is looked up in the tree, and the name found there is opened as a
        /// resource stream.
        /// </summary>
        public System.IO.Stream SwitchKeyNeutral {
            get {
                object[] objs = { "Sound", "SwitchKey", "Neutral" };
                return rm.GetStream(soundTree.GetString(objs));
            }
        }

        public System.IO.Stream SwitchKeyNonNeutral {
            get {
                object[] objs = { "Sound", "SwitchKey", "NonNeutral" };
                return rm.GetStream(soundTree.GetString(objs));
            }
        }

        public Point Location {
            get { return location; }
            set { location = value; }
        }

        public string Description {
            get { return description; }
        }
        public string LinkedSwitchName {
            get { return linkedSwitchName; }
        }
        public Switch LinkedSwitch { get { return (linkedSwitch); } set { linkedSwitch = value; } }
        public int LightTop {
            get { return (lightLocation.Y); }
            // lightLocation is a field, not a property, so its Y is changed in place.
            set { lightLocation.Y = value; }
        }
        private bool suppressSound;
        public bool SuppressSound { get { return (suppressSound); } set { suppressSound = value; } }
        public int LightLeft {
            get { return (lightLocation.X); }
            set { lightLocation.X = value; }
        }
        private string description;
        private Point location;
        private Point lightLocation;
        private string linkedSwitchName;
        private SwitchKeyState state;
        private Switch linkedSwitch;
        protected virtual void OnStateChange(EventArgs e) {
            if (m != null) m(this, e);
        }

        #region ISerializable Members

        /// <summary>
        /// Only names, positions and the key state are stored; the linked switch, send-button flag,
        /// danger flag, panel and event subscribers are not.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("LinkedSwitchName", this.linkedSwitchName);
            info.AddValue("Description", this.description);
            info.AddValue("Location", this.location);
            info.AddValue("LightLocation", this.lightLocation);
            info.AddValue("SwitchKeyState", this.state);
        }

        /// <summary>
        /// The state field is restored directly, bypassing the State setter, so no switch moves and
        /// no event fires. LinkedSwitch stays null until it is reattached, and the field
        /// initializers still reset danger to false and events to true.
        /// </summary>
        protected SwitchKey(SerializationInfo info, StreamingContext context) {
            this.location = (Point)info.GetValue("Location", typeof(Point));
            this.lightLocation = (Point)info.GetValue("LightLocation", typeof(Point));
            this.description = info.GetString("Description");
            this.state = (SwitchKeyState)info.GetValue("SwitchKeyState", typeof(SwitchKeyState));
            this.linkedSwitchName = info.GetString("LinkedSwitchName");
        }
        #endregion
    }
}
