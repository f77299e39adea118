/*
 * Drives an announcement button as a four-state internal machine fed by track, signal and timer
 * events, while subscribers see only three visible states. Occupying the announce track queues an
 * announcement and starts announcing. The operator's Press or an automatic timeout acknowledges
 * it, and a proceed aspect on the trigger signal suppresses it. Clearing the trigger track, or
 * returning the signal to normal, removes the oldest announcement and then either announces the
 * next one or goes idle. targetTime is shared between the internal state setter and the tick
 * handler to schedule these timeouts.
 */
using System;
using System.Collections.Generic;
using Common.Helpers;
using System.Drawing;
using RenviRen.Simulation;

namespace RenviRen.UI.Buttons {
    public class AnnounceButton {
        /* = S = State Variables = S = */
        private Track track;
        private Direction direction;
        private Point location;

        private AnnounceButtonState state;

        /* = E = Event Handling = E = */
        public delegate void OnAnnounceButtonStateChange(object sender, EventArgs e);
        private OnAnnounceButtonStateChange n;
        public event OnAnnounceButtonStateChange onStateChange {
            add { n += value; }
            remove { n -= value; }
        }

        /* = S = String representation = S = */
        public override string ToString() {
            return this.Track.ToString();
        }

        /// <summary>
        /// Lists each queued announcement's announced flag followed by two spaces, e.g. two fresh
        /// entries give "False  False  ", while an empty queue gives " -- ".
        /// </summary>
        public String Queue {
            get {
                string r = "";
                if (announcements.Count > 0) {
                    Queue<Announcement>.Enumerator enumerator = announcements.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        r += enumerator.Current.announced.ToString() + "  ";
                    }
                }
                else r = " -- ";
                return r;
            }
        }

        /* = P = Properties = P = */
        public Point Location {
            get { return location; }
            set { location = value; }
        }

        public Direction Direction {
            get { return direction; }
            set { direction = value; }
        }

        public Track Track {
            get { return track; }
            set { track = value; }
        }

        private Queue<Announcement> Announcements;
        private Queue<Announcement> announcements { get { return Announcements; } set { Announcements = value; } }

        InternalState stateInternal;
        /// <summary>
        /// Maps each internal state to a visible state. The setter does nothing unless the value
        /// changes, so staying in AnnouncingState with more announcements queued leaves the lamp
        /// and the timer as they were.
        /// </summary>
        InternalState StateInternal {
            get { return stateInternal; }
            set {
                if (stateInternal != value) {
                    stateInternal = value;
                    switch (value) {
                        case InternalState.NormalState:
                            this.State = AnnounceButtonState.Normal;
                            break;
                        case InternalState.AnnouncingState:
                            // If the trigger signal already shows any proceed aspect, the lamp is
                            // not set to Announce; instead the tick handler acknowledges
                            // automatically about two seconds later.
                            if (trigger == null || trigger.SignalAspect != Signal.VisualAspect.Proceed && trigger.SignalAspect != Signal.VisualAspect.TurnedUpProceed && trigger.SignalAspect != Signal.VisualAspect.TurnedDownProceed) {
                                this.State = AnnounceButtonState.Announce;
                            }
                            else {
                                targetTime = simulation.timer.Now.AddSeconds(2);
                            }
                            break;
                        case InternalState.AcknowledgedState:
                            this.State = AnnounceButtonState.Lit;
                            break;
                        // Suppressed looks the same as Normal but keeps the queue, so later
                        // occupations go on queuing and OnStop can move to the next announcement.
                        case InternalState.SuppressedState:
                            this.State = AnnounceButtonState.Normal;
                            break;
                    }
                }
            }
        }

        Sim simulation;
        SimTimer timer;
        /// <summary>
        /// MaxValue means no timeout is pending; timer_OnTick acts only once simulated time passes
        /// this value.
        /// </summary>
        DateTime targetTime = DateTime.MaxValue;
        public Signal trigger;
        public Track trackTrigger;

        
        /* = C = Constructors = C = */
        public AnnounceButton(Point location, Direction direction, Track track, Signal trigger, Track trackTrigger) {
            this.Track = track;
            this.Direction = direction;
            this.Location = location;
            this.trackTrigger = trackTrigger;
            simulation = track.simulation;
            // stateInternal already defaults to NormalState, so this assignment raises no event,
            // and the Normal case never touches the queue, which is why announcements can be
            // created afterwards.
            StateInternal = InternalState.NormalState;
            announcements = new Queue<Announcement>();
            this.trigger = trigger;
            // track and trackTrigger must be non-null here. The trigger signal is optional, and
            // when it is null every signal check treats it as not showing proceed.
            trackTrigger.OnDeoccupy += new OnTrackOccupy(trackTrigger_OnDeoccupy);
            track.OnOccupy += new OnTrackOccupy(track_OnOccupy);
            if (trigger != null) {
                trigger.OnProceed += new OnProceed(trigger_OnProceed);
                trigger.OnTurnDownProceed += new OnTurnDownProceed(trigger_OnTurnDownProceed);
                trigger.OnTurnUpProceed += new OnTurnUpProceed(trigger_OnTurnUpProceed);
                trigger.OnNormal += new OnNormal(trigger_OnNormal);
                trigger.OnTurnDownNormal += new OnNormalDown(trigger_OnTurnDownNormal);
                trigger.OnTurnUpNormal += new OnNormalUp(trigger_OnTurnUpNormal);
            }
            timer = simulation.timer;
            timer.OnTick += new SimTimerTick(timer_OnTick);
        }

        void trackTrigger_OnDeoccupy(object sender, EventArgs e) {
            if (trigger == null || !trigger.IsProceed) OnStop();
        }

        void timer_OnTick(object sender, EventArgs e) {
            // The comparison is strict, so a timeout fires on the first tick after its target.
            // Example: occupied at 10:00:00 with the signal at proceed sets 10:00:02. The first
            // tick past that time acknowledges (Lit) and schedules about eight seconds more, and
            // the tick after that suppresses, which returns the lamp to Normal.
            if (targetTime < timer.Now) {
                targetTime = DateTime.MaxValue;
                if (StateInternal == InternalState.AnnouncingState) {
                    targetTime = timer.Now.AddSeconds(8);
                    StateInternal = InternalState.AcknowledgedState;
                }
                else if (StateInternal == InternalState.AcknowledgedState) {
                    StateInternal = InternalState.SuppressedState;
                }
            }
        }

        void trigger_OnTurnUpProceed(object sender, EventArgs e) {
            onProceed();
        }

        void trigger_OnTurnDownProceed(object sender, EventArgs e) {
            onProceed();
        }

        void trigger_OnProceed(object sender, EventArgs e) {
            onProceed();
        }

        void trigger_OnTurnUpNormal(object sender, EventArgs e) {
            if (!trackTrigger.Occupied) OnStop();
        }

        void trigger_OnTurnDownNormal(object sender, EventArgs e) {
            if (!trackTrigger.Occupied) OnStop();
        }

        void trigger_OnNormal(object sender, EventArgs e) {
            if (!trackTrigger.Occupied) OnStop();
        }

        /// <summary>
        /// Reached when the train has cleared the trigger track while the signal is not at proceed.
        /// Only an announcing or suppressed button drops its oldest announcement, then announces
        /// the next one if any remain.
        /// </summary>
        private void OnStop() {
            if (StateInternal == InternalState.SuppressedState || StateInternal == InternalState.AnnouncingState) {
                this.announcements.Dequeue();
                if (this.announcements.Count > 0) {
                    StateInternal = InternalState.AnnouncingState;
                }
                else {
                    StateInternal = InternalState.NormalState;
                }
            }
        }

        /// <summary>
        /// A signal cleared to any proceed aspect silences the current announcement without
        /// removing it from the queue.
        /// </summary>
        private void onProceed() {
            if (StateInternal == InternalState.AcknowledgedState || StateInternal == InternalState.AnnouncingState) {
                StateInternal = InternalState.SuppressedState;
            }
        }

        private void track_OnOccupy(object sender, EventArgs e) {
            if (this.StateInternal == InternalState.NormalState) {
                // Only the first announcement is filtered by direction. The sender must be a Track
                // with a block section, whose direction flag is compared unless the button is
                // Neutral.
                if (Direction == Direction.Neutral || Direction == (sender as Track).BlockSection.DirectionFlag) {
                    announcements.Enqueue(new Announcement());
                    if (this.StateInternal == InternalState.NormalState) StateInternal = InternalState.AnnouncingState;
                }
            }
            else {
                // While the button is busy, every occupation is queued regardless of direction.
                announcements.Enqueue(new Announcement());
            }
        }

        /// <summary>
        /// Only an announcing button can be acknowledged; the lamp then stays Lit until a proceed
        /// aspect or a pending timeout suppresses it.
        /// </summary>
        public void Press() {
            if (StateInternal == InternalState.AnnouncingState) StateInternal = InternalState.AcknowledgedState;
        }

        private enum InternalState {
            NormalState,
            AnnouncingState,
            AcknowledgedState,
            SuppressedState,
        }

        /// <summary>
        /// Subscribers are notified only when the visible state actually changes.
        /// </summary>
        public AnnounceButtonState State { 
            get { return state; } 
            set {
                if (state != value) {
                    state = value; OnStatechange(new EventArgs());
                }
            } 
        }

        protected void OnStatechange(EventArgs e) {
            if (n != null) n(this, e);
        }
        public enum AnnounceButtonState {
            Normal, Announce, Lit
        }
    }
}
