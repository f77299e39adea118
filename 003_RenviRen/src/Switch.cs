/*
 * Models one set of points with three positions kept apart. The first is the commanded position.
 * The indicated position follows a Normal or Reverse command after a delay queued on the
 * simulation's delayed-delegate list. The real-life position moves through GoingToNormal or
 * GoingToReverse to an end position, checked on a 250 ms timer against the sim clock. A route
 * count and a forced flag together make Locked, and changes to it raise lock events here and on
 * the coupled switch. The static simulation, simTimer, rm and soundTree fields are not set by the
 * constructor and must be assigned before the setters, Restore or SwitchSound are used.
 */
using System;
using System.Text;
using System.Drawing;
using System.Resources;
using System.IO;
using System.ComponentModel;
using Common.Helpers;
using System.Drawing.Design;
using RenviRen.Simulation;
using System.Runtime.Serialization;

namespace RenviRen
{
    // class which describes a single switch (set of points)
    [Serializable]
    public class Switch : ISerializable
    {
        /// <summary>
        /// Number of routes holding the switch; the Route setter clamps it at zero, and any value
        /// above zero makes Locked true.
        /// </summary>
        int routes;
        /// <summary>
        /// Manual lock kept apart from routes; writing this public field directly skips the
        /// lock-change events that the Locked setter raises.
        /// </summary>
        public bool forcedLocked;

        /// <summary>
        /// MaxSpeed maps Normal and GoingToNormal to speedNormal and Reverse and GoingToReverse to
        /// speedReverse, so OutOfCorrespondence is the only value that gives 0.
        /// </summary>
        public enum State
        {
            Normal,
            Reverse,
            OutOfCorrespondence,
            GoingToNormal,
            GoingToReverse
        }

        // Describes the type of switch which is relevant
        // to different styles of graphic representation
        public enum SwitchType
        {
            Zero,
            One,
            Two,
            Three
        }

        /// <summary>
        /// Indicated position; at run time only DelayState writes it, after the delay queued by the
        /// SwitchState setter has run out.
        /// </summary>
        State state;
        /// <summary>
        /// Last commanded position; Disparity and MaxSpeed read this, not the indicated position.
        /// </summary>
        State commandedState;
        /// <summary>
        /// Physical position, which can sit in a Going state while the timer runs.
        /// </summary>
        State stateRealLife;
        Point location;
        int number;
        SwitchType type;
        int speedNormal;
        int speedReverse;

        /// <summary>
        /// Shared by every switch; it supplies the delayed-delegate queue, the clock for indication
        /// delays, the Irregularities preference and the console.
        /// </summary>
        public static Sim simulation;

        int lengthNormal;
        int lengthReverse;

        string coupledWith;
        string description;

        /// <summary>
        /// Resolved partner switch, null until assigned; coupledWith holds only its name.
        /// </summary>
        Switch coupleSwitch;

        public static XMLTree soundTree;
        public static ResourceManager rm;
        /// <summary>
        /// Travels with each queued indication change, so a repeated command to the current
        /// position reaches the handlers with Suppress set.
        /// </summary>
        bool soundSuppress;

        [CategoryAttribute("Properties")]
        [Description("Speed, in km/h, of the switch while in Normal.")]
        /// <summary>
        /// Speed in Normal of the switch
        /// </summary>
        public int SpeedNormal
        {
            get { return speedNormal; }
        }
        [CategoryAttribute("Properties")]
        [Description("Speed, in km/h, of the switch while in Reverse.")]
        /// <summary>
        /// Speed in Reverse of the switch
        /// </summary>
        public int SpeedReverse
        {
            get { return speedReverse; }
        }

        [CategoryAttribute("Properties")]
        [Description("Length, in m, of the switch while in Normal.")]
        public int LengthNormal
        {
            get { return lengthNormal; }
        }

        [CategoryAttribute("Properties")]
        [Description("Length, in m, of the switch while in Reverse.")]
        public int LengthReverse
        {
            get { return lengthReverse; }
        }

        /// <summary>
        /// Static, so a single subscription receives changes from every switch, with sender telling
        /// them apart.
        /// </summary>
        public static event SwitchStateChange stateChange;
        public static event SwitchStateChange commandedStateChange;

        public static event SwitchStateRealLifeChange stateChangeRealLife;
        /// <summary>
        /// Per-instance event raised only when the timer completes a movement; unlike the others it
        /// ignores the Events flag.
        /// </summary>
        public event SwitchStateRealLifeChange nonStaticChangeRealLife;

        public event SwitchDeoccupied deoccupy;

        public event SwitchDeroute deroute;

        public event SwitchLockChange lockchange;

        /// <summary>
        /// Uses the resolved CoupledWith reference, not CoupledString. When coupled, it drops the
        /// last character, so a description "12A" gives "12". An empty description with a partner
        /// set makes Substring(0, -1) throw ArgumentOutOfRangeException.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                if (CoupledWith == null)
                {
                    return Description;
                }
                else
                {
                    return Description.Substring(0, Description.Length - 1);
                }
            }
        }

        /// <summary>
        /// Drives real-life movement; each 250 ms wall-clock tick checks the sim clock against
        /// targetTime.
        /// </summary>
        System.Windows.Forms.Timer timer;
        System.Windows.Forms.Timer panelTimer;
        /// <summary>
        /// Clock for real-life movement, separate from simulation.timer, which times indication
        /// delays.
        /// </summary>
        public static SimTimer simTimer;

        /// <summary>
        /// Sim time at which the current real-life movement finishes.
        /// </summary>
        DateTime targetTime;
        /// <summary>
        /// Seeded with the switch number; the deserialisation constructor seeds it the same way.
        /// </summary>
        RandomProvider random;
        Track linkedTrack;
        bool linkedTrackOccupied;
        bool specialRouteLock;

        public Track LinkedTrack
        {
            get { return linkedTrack; }
            set { linkedTrack = value; }
        }

        /// <summary>
        /// Public constructor to create a new Switch.
        /// </summary>
        /// <param name="number">Internal number.</param>
        /// <param name="location">Location on screen in pixels.</param>
        /// <param name="type">Graphic switch type.</param>
        /// <param name="speedNormal">The maximum op kmh when this is switch in Normal.</param>
        /// <param name="speedReverse">The maximum op kmh when this is switch in Reverse.</param>
        /// <param name="coupledWith">The name of the switch this switch is coupled with.</param>
        /// <param name="description">The string that describes the name of the switch.</param>
        public Switch(int number,
                      Point location,
                      SwitchType type,
                      int speedNormal,
                      int speedReverse,
                      int lengthNormal,
                      int lengthReverse,
                      String coupledWith,
                      String description,
                      ResourceManager rm,
                      XMLTree soundTree,
                      SimTimer simTimer) 
        {
            // Seed taken from the switch number, so two switches with the same number share a
            // seed.
            random = new RandomProvider(number);
			this.location = location;
            this.number = number;
            this.type = type;
            this.speedNormal = speedNormal;
            this.speedReverse = speedReverse;
            this.lengthNormal = lengthNormal;
            this.lengthReverse = lengthReverse;
            this.description = description;
            this.coupledWith = coupledWith;
			// A new switch starts with no routes and no forced lock, so Locked is false.
			this.routes = 0;
            forcedLocked = false;
            
            // Created stopped; only the SwitchStateRealLife setter starts it, when a movement
            // begins.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = false;

            panelTimer = new System.Windows.Forms.Timer();
            panelTimer.Interval = 50;
            panelTimer.Tick += new EventHandler(panelTimer_Tick);
            panelTimer.Enabled = false;
        }

        public override string ToString()
        {
            return description;
        }

        /// <summary>
        /// Takes over the position, command and forced lock of a saved switch, raising no events,
        /// and drops the indication change still pending from loading; route locks are not taken
        /// over, since routes are not saved.
        /// </summary>
        internal void Restore(Switch saved)
        {
            simulation.RemoveDelayedSwitch(this);
            // Plain field writes rather than properties, so nothing new is queued, no event fires
            // and the timer is not started, even when the saved real-life state is a Going state.
            state = saved.state;
            commandedState = saved.commandedState;
            stateRealLife = saved.stateRealLife;
            forcedLocked = saved.forcedLocked;
        }

        /// <summary>
        /// Gets or sets the pointstate of this switch as last signalled.
        /// </summary>
        public State CommandedState
        {
            get
            {
                return commandedState;
            }
            set
            {
                // The flag is saved because the SwitchState call below can set it while it runs.
                bool oldSuppress = this.SuppressSound;
                commandedState = value;

                // Only the two end positions are passed on to the indicated position; a Going or
                // OutOfCorrespondence command changes commandedState alone.
                if (commandedState == State.Normal)
                {
                    this.SwitchState = State.Normal;
                }

                if (commandedState == State.Reverse)
                {
                    this.SwitchState = State.Reverse;
                }
                this.SuppressSound = oldSuppress;
            }
        }

        /// <summary>
        /// Get or set the status of the Link Track associated with this Switch
        /// </summary>
        public bool LinkedTrackOccupied
        {
            get { return linkedTrackOccupied; }
            set { linkedTrackOccupied = value; }
        }

        /// <summary>
        /// Gets or sets the pointstate of this switch as it actually is. As opposed to as it should be.
        /// </summary>
        public State SwitchState
        {
            get
            {
                return state;
            }
            set
            {
                bool oldSuppress = this.SuppressSound;
                // Re-commanding the position the switch already shows marks the queued change as
                // silent; its event still fires later.
                if (state == value)
                {
                    this.SuppressSound = true;
                }
                // Clears what the simulation holds as delayed for this switch before the new
                // change is queued.
                if(simulation.ContainsDelayedSwitch(this))
                {
                    simulation.RemoveDelayedSwitch(this);
                }
                int loMillis = 25000; int hiMillis = 35000;
                // With probability of about Irregularities/2000, and only while Events is on, the
                // change is held 5 to 10 s. For example, a preference of 20 gives about 1%.
                if(random.Range(0, 2000) < (int)simulation.Prefs.PropertyValues["Irregularities"].PropertyValue &&
                    events)
                {
                    loMillis = 5000; hiMillis = 10000;
                    if (simulation.Console != null)
                    {
                        simulation.Console.Write("Switch " + Description + " will be stuck for 5-10 seconds. ", Common.Debug.Severity.Debug);
                    }
                }
                else
                {
                    // Normal case: a delay of 0 to 1 ms, so the change lands on the next pass
                    // through the delayed queue.
                    loMillis = 0; hiMillis = 1;
                }

                // Element order matches the DelayState parameters: the target position, then the
                // suppress flag as it stands after the check above.
                Object[] data = new Object[] { value, this.SuppressSound };
                // The fire time is counted on simulation.timer, not on simTimer.
                DelayedDelegate final = new DelayedDelegate(new SwitchDelay(DelayState), data, simulation.timer.Now.AddMilliseconds(random.Range(loMillis, hiMillis)), this);
                simulation.delayedDelegates.Add(final);

                this.SuppressSound = oldSuppress;
            }
        }

        /// <summary>
        /// Applies the indicated position and raises the static stateChange event. The suppress
        /// flag captured at scheduling is in force only while handlers run; the previous flag is
        /// put back afterwards.
        /// </summary>
        private void DelayState(Switch.State newState, bool Suppress)
        {
            bool oldSuppress = this.SuppressSound;
            this.SuppressSound = Suppress;
            this.state = newState;

            OnStateChange(new SwitchStateChangeArgs());
            this.SuppressSound = oldSuppress;
        }

        public State SwitchStateRealLife
        {
            get
            {
                return stateRealLife;
            }
            set
            {
                stateRealLife = value;
                // A Going value starts a 4 to 6 s sim-time movement unless one is already under
                // way. In that case the earlier targetTime stands: GoingToReverse at t, then
                // GoingToNormal at t+2 s, still ends at the first target, in Normal, because the
                // tick reads the current value.
                if (stateRealLife == State.GoingToReverse || stateRealLife == State.GoingToNormal)
                {
                    if (!timer.Enabled)
                    {
                        targetTime = simTimer.Now + TimeSpan.FromMilliseconds(random.Range(4000, 6000));
                        timer.Start();
                    }
                }
                else
                {
                    // End positions raise the static real-life event at once; the per-instance
                    // event is raised only by the timer.
                    OnStateRealLifeChange(new SwitchStateChangeArgs());
                }

            }
        }

        public bool Disparity
        {
            get
            {
                // True for the whole of a movement. For example, commanded Reverse while real-life
                // is GoingToReverse stays true until the tick sets Reverse.
                return commandedState != stateRealLife;

            }


        }

        public bool SuppressSound
        {
            get
            {
                return soundSuppress;
            }
            set
            {
                soundSuppress = value;
            }
        }

        /// <summary>
        /// This variable is for overriding normal points deoccupy procedure,
        /// holding on to the points while they are still occupied.
        /// </summary>
        public bool SpecialRouteLock
        {
            get
            {
                return specialRouteLock;
            }
            set
            {
                specialRouteLock = value;
            }
        }

        public bool Locked
        {
            get
            {
                // The setter writes only forcedLocked. Clearing it while routes is above 0 leaves
                // Locked true, and no event fires.
                return routes > 0 || forcedLocked;
            }
            set
            {
                bool oldValue = Locked;
                forcedLocked = value;

                if (Locked != oldValue)
                {
                    //call the EventHandler
                    OnLockChange(new EventArgs());
                    // On unlock while commanded to Reverse, the partner also raises its own
                    // lock-change event, since its LockedString depends on this switch.
                    if (CommandedState == State.Reverse && !Locked)
                    {
                        if (CoupledWith != null)
                        {
                            CoupledWith.OnLockChange(new EventArgs());
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Same value as Route; this property has no setter.
        /// </summary>
        public int Occupancy
        {
            get
            {
                return routes;
            }
        }

        public int Route
        {
            get
            {
                return routes;
            }
            set
            {
                bool oldValue = Locked;

                // Setting -1 when routes is already 0 still passes this check, clamps back to 0
                // and raises deroute again. Setting 0 when routes is 0 does nothing.
                if (routes != value)
                {
                    routes = value;

                    if (routes < 0)
                    {
                        routes = 0;
                    }

                    if (routes == 0)
                    {
                        OnDeroute(new EventArgs());
                    }


                }
                if (Locked != oldValue)
                {
                    OnLockChange(new EventArgs());
                    // Unlike the Locked setter, this notifies the partner whatever the commanded
                    // position is.
                    if (CoupledWith != null)
                    {
                        CoupledWith.OnLockChange(new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// When false, it silences every event that checks it and also turns off the 5 to 10 s
        /// irregular delays in SwitchState.
        /// </summary>
        bool events = true;

        public bool Events
        {
            get { return events; }
            set { events = value; }
        }
        public string LockedString
        {
            get
            {
                if (Locked)
                {
                    return "Locked";
                }
                else
                {
                    if (CoupledWith != null)
                    {
                        // A switch commanded to Reverse reports "Locked" while its partner is
                        // locked, even though its own Locked is false.
                        if (CommandedState == State.Reverse && CoupledWith.Locked)
                        {
                            return "Locked";
                        }
                        else
                        {
                            return "Unlocked";
                        }
                    }
                    else
                    {
                        return "Unlocked";
                    }
                }
            }

        }

        /// <summary>
        /// Gets the graphic type of the switch.
        /// </summary>
        public SwitchType Type
        {
            get
            {
                return type;
            }
        }

        //returns the maximum speed the train should be going if it goes over the switch
        //it does not physically change anything in the switch 'driving'. The protection
        //logic shoudl do that.
        public int MaxSpeed
        {
            get
            {
                // Speed follows the commanded position, so it changes as soon as a command is
                // given, before the points have moved.
                if (this.CommandedState == State.GoingToNormal || this.CommandedState == State.Normal)
                {
                    return speedNormal;
                }
                else if (this.CommandedState == State.GoingToReverse || this.CommandedState == State.Reverse)
                {
                    return speedReverse;
                }
                else return 0;
            }
        }


        /// <summary>
        /// Graphic location of the switch.
        /// </summary>
        public Point Location
        {
            get
            {
                return location;
            }
        }

        /// <summary>
        /// Gets the internal switch number.
        /// </summary>
        public int Number
        {
            get
            {
                return number;
            }
        }

        /// <summary>
        /// Gets the string that describes this switch.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// Gets the stream containing the switch flip sound, if any.
        /// </summary>
        public Stream SwitchSound
        {
            get
            {
                // Every call looks up the sound path again and opens a fresh stream from the
                // static resource manager.
                Object[] path = { "Sounds", "Sound", "SwitchFlag" };
                return rm.GetStream(soundTree.GetString(path));
            }
        }

        /// <summary>
        /// Gets the value of the string containing what switch/signal this switch is coupled with.
        /// </summary>
        public string CoupledString
        {
            get
            {
                return coupledWith;
            }
        }

        /// <summary>
        /// Returns the a reference to a switch which this switch is coupled with, or null if this switch is not coupled.
        /// </summary>
        public Switch CoupledWith
        {
            get
            {
                return coupleSwitch;
            }
            set
            {
                coupleSwitch = value;
            }
        }

        void panelTimer_Tick(object sender, EventArgs e)
        {
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Once the target time is reached, a Going state becomes its end position and both
            // real-life events fire. If the state was already set to an end position meanwhile,
            // the timer just stops without raising events.
            if (simTimer.Now >= targetTime)
            {
                if (stateRealLife == State.GoingToReverse)
                {
                    stateRealLife = State.Reverse;
                    this.OnStateRealLifeChange(new SwitchStateChangeArgs());
                    this.OnNonStaticRealLifeChange(new SwitchStateChangeArgs());
                }
                if (stateRealLife == State.GoingToNormal)
                {
                    stateRealLife = State.Normal;
                    this.OnStateRealLifeChange(new SwitchStateChangeArgs());
                    this.OnNonStaticRealLifeChange(new SwitchStateChangeArgs());
                }

                timer.Stop();
            }
        }

        /// <summary>
        /// The object parameter is cast to SwitchStateChangeArgs; passing anything else throws
        /// InvalidCastException.
        /// </summary>
        public void ChangeState(Object data)
        {
            if (stateChange != null && events)
            {
                stateChange(this, (SwitchStateChangeArgs)data);
            }
        }

        public void CommandedChangeState(Object data)
        {
            if (commandedStateChange != null && events)
            {
                commandedStateChange(this, (SwitchStateChangeArgs)data);
            }
        }

        protected virtual void OnStateChange(SwitchStateChangeArgs e)
        {
            // Goes through ChangeState so the Events check applies here too.
            ChangeState(e);
        }

        protected virtual void OnCommandedStateChange(SwitchStateChangeArgs e)
        {
            CommandedChangeState(e);
        }

        protected virtual void OnStateRealLifeChange(SwitchStateChangeArgs e)
        {
            if (stateChangeRealLife != null && events)
            {
                stateChangeRealLife(this, e);
            }
        }

        protected virtual void OnNonStaticRealLifeChange(SwitchStateChangeArgs e)
        {
            if (nonStaticChangeRealLife != null)
            {
                nonStaticChangeRealLife(this, e);
            }
        }

        protected virtual void OnDeoccupy(EventArgs e)
        {
            if (deoccupy != null && events)
            {
                deoccupy(this, e);
            }
        }

        protected virtual void OnDeroute(EventArgs e)
        {
            if (deroute != null && events)
            {
                deroute(this, e);
            }
        }

        protected virtual void OnLockChange(EventArgs e)
        {
            if (lockchange != null && events)
            {
                lockchange(this, e);
            }
        }

        //implement save functionality
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
    System.Runtime.Serialization.StreamingContext context)
        {
            // The partner is stored by name only (coupledWith), not as a reference; routes and the
            // forced lock are saved with the positions.
            info.AddValue("TargetTime", targetTime);
            info.AddValue("TimerRunning", timer.Enabled);

            info.AddValue("Description", description);
            info.AddValue("CoupledWith", coupledWith);
            info.AddValue("LengthNormal", lengthNormal);
            info.AddValue("LengthReverse", lengthReverse);
            info.AddValue("Routes", routes);
            info.AddValue("ForceLocked", forcedLocked);
            info.AddValue("State", state);
            info.AddValue("CommandedState", commandedState);
            info.AddValue("RealLifeState", stateRealLife);
            info.AddValue("Location", location);
            info.AddValue("Number", number);
            info.AddValue("Type", type);
            info.AddValue("SpeedNormal", speedNormal);
            info.AddValue("SpeedReverse", speedReverse);
        }

        /// <summary>
        /// Deserialisation constructor.
        /// </summary>
        /// <param name="info">The serialisation info.</param>
        /// <param name="context"></param>
        protected Switch(System.Runtime.Serialization.SerializationInfo info,
    System.Runtime.Serialization.StreamingContext context)
        {
            targetTime = info.GetDateTime("TargetTime");
            location = (Point)info.GetValue("Location",typeof(Point));
            number = (int)info.GetValue("Number", typeof(int));
            // Seeded from the saved number, exactly as the public constructor does it.
            random = new RandomProvider(number);
            type = (SwitchType)info.GetValue("Type", typeof(SwitchType));
            speedNormal = (int)info.GetValue("SpeedNormal", typeof(int));
            speedReverse = (int)info.GetValue("SpeedReverse", typeof(int));
            lengthNormal = (int)info.GetValue("LengthNormal", typeof(int));
            lengthReverse = (int)info.GetValue("LengthReverse", typeof(int));
            commandedState = (State)info.GetValue("CommandedState", typeof(State));
            state = (State)info.GetValue("State", typeof(State));
            stateRealLife = (State)info.GetValue("RealLifeState", typeof(State));
            description = (String)info.GetValue("Description", typeof(String));
            coupledWith = (String)info.GetValue("CoupledWith", typeof(String));
            routes = (int)info.GetValue("Routes", typeof(int));
            forcedLocked = (bool)info.GetValue("ForceLocked", typeof(bool));

            // Timers are rebuilt stopped, as in the public constructor, although targetTime has
            // been read back.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = false;

            panelTimer = new System.Windows.Forms.Timer();
            panelTimer.Interval = 50;
            panelTimer.Tick += new EventHandler(panelTimer_Tick);
            panelTimer.Enabled = false;
        }
    }
}
