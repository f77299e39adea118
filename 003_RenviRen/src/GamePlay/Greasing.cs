/*
 * Runs scheduled greasing tours, each an ordered list of switches loaded from XML with a minute
 * offset per switch. ScheduleGreasing draws a random weekday start time per tour. Update, called
 * repeatedly, starts due tours, asks the dispatcher by radio call to throw the current switch once
 * its walking time is up, and calls again when an answer's deadline passes. When that switch is
 * thrown in the simulation, the handler moves the tour to its next switch with a fresh walking
 * time, and the last switch ends the tour. Call results arrive in GreasingTour, which sets the
 * retry deadline or sends the tour home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common.Helpers;
using RenviRen.Comm;
using Common.Debug;

namespace RenviRen.GamePlay
{
    public delegate void GreasingUpdated(Greasing sender);

    public class Greasing
    {
        List<GreasingTour> tours;

        public RenviRen.Simulation.Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }
        }
        
        public GreasingTour this[int index]
        {
            get { return tours[index]; }
        }
        public int Count
        {
            get { return tours.Count; }
        }

        RenviRen.Simulation.Sim simulation;
        Common.Helpers.LocalizationAgent loc;
        bool lateNightTripWire;
        /// <summary>
        /// Threshold compared with a draw of 0 to 99 in ScheduleGreasing.
        /// </summary>
        int greasingProbability;
        public int GreasingProbability
        {
            get { return greasingProbability; }
            set { greasingProbability = value; }
        }

        public Greasing(RenviRen.Simulation.Sim simulation, int greasingProbability)
        {
            tours = new List<GreasingTour>();
            Simulation = simulation;
            GreasingProbability = greasingProbability;
        }
        /// <summary>
        /// Each Tour element needs a name, and each child needs a name matching an existing switch
        /// and an integer timeOffset in minutes; child order becomes the visiting order. An unknown
        /// switch name stops loading with an exception.
        /// </summary>
        public void Load(XmlDataDocument greasingTours)
        {         
            XmlNodeList ass = greasingTours.GetElementsByTagName("Tour");
            foreach (XmlNode x in ass)
            {
                GreasingTour t = new GreasingTour(x.Attributes["name"].Value, simulation);
                foreach (XmlNode switches in x.ChildNodes)
                {
                    Switch sw = this.Simulation.SwitchByName(switches.Attributes["name"].Value);
                    if (sw == null)
                    {
                        throw new Exception("Switch '" + switches.Attributes["name"].Value + "' does not exist.  Check the GreasingTours data.");
                    }
                    t.AddSwitch(sw, Convert.ToInt32(switches.Attributes["timeOffset"].Value));
                }
                tours.Add(t);
            }            
        }

        internal void Update()
        {
            // if it is late night, set a trip wire to make sure that the next day's greasing is scheduled.
            DateTime dt = simulation.timer.Now;
            // Fires once in the 23:00 hour. One hour later falls on the next date, so that day's
            // tours are scheduled; at 23:20 the passed time is 00:20 of the next day.
            if (dt.Hour >= 23 && lateNightTripWire == false)
            {                
                ScheduleGreasing(simulation.timer.Now.AddHours(1));
                lateNightTripWire = true;
            }
            //otherwise, reset the wire at midnight.
            if (lateNightTripWire == true)
            {
                DateTime d = simulation.timer.Now;
                // The wire stays set through the rest of hour 23 and is cleared during hour 0,
                // ready for the following night.
                if (d.Hour == 0)
                {
                    lateNightTripWire = false;
                }
            }

            // set walking timer per greasing tour and start if due
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour t = tours[i];
                // A tour starts once per schedule: its start time is moved to MaxValue, and the
                // first walking target is the first switch's offset in minutes after now. The tour
                // needs at least one switch, since Current indexes the list.
                if ((t.StartTime < simulation.timer.Now))
                {
                    t.Active = true;
                    t.Index = 0;
                    t.WalkingTimeTarget = simulation.timer.Now.AddMinutes(t.Current.Time);                    
                    t.startTime = DateTime.MaxValue;
                }
            }
            // check walking timer per greasing tour and set switch if due
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour t = tours[i];
                if ((t.Active) && (t.WalkingTimeTarget <= simulation.timer.Now))
                {
                    // Clearing the target first keeps this branch from requesting again on later
                    // updates; repeat requests for the same switch come from the call deadline
                    // below.
                    t.WalkingTimeTarget = DateTime.MaxValue;  
                    Switch.stateChangeRealLife += Switch_stateChangeRealLife;                    
                    t.RequestThrow();
                }                
            }
            // confirm Radio Call target per greasing tour and send another if not answered
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour t = tours[i];
                // CallTimeTarget is set only by the call result handler, so this resends the
                // request when an acknowledged or undecided call has not led to the switch being
                // thrown in time.
                if (t.Active && t.CallTimeTarget < simulation.timer.Now)
                {
                    t.CallTimeTarget = DateTime.MaxValue;
                    t.RequestThrow();
                }
            }
        }
        /// <summary>
        /// Moves a tour on when its current point is thrown in the simulation; the tour ends when its
        /// last point is thrown.
        /// </summary>
        void Switch_stateChangeRealLife(object sender, SwitchStateChangeArgs e)
        {
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour t = tours[i];
                // This branch matches on the current switch alone. The walking target uses the new
                // switch's offset: for a Time of 3 it lies between 165 and 195 seconds, around
                // 180.
                if (t.Current.Sw == (sender as Switch) && t.HasNext())
                {
                    {
                        t.Next();
                        t.WalkingTimeTarget = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(t.Current.Time * 60 - 15, t.Current.Time * 60 + 15));
                    }
                }
                else if (t.Current.Sw == (sender as Switch) && t.Active && t.WalkingTimeTarget == DateTime.MaxValue)
                {
                    t.Active = false;
                    t.CallTimeTarget = DateTime.MaxValue;
                }
            }
        }
        /// <summary>
        /// Builds display lines. A scheduled tour gives its name, a rule, its start time and one
        /// line per switch with its offset. An unscheduled tour gives its name and a Not Scheduled
        /// marker, padded with blank lines.
        /// </summary>
        public string[] ToArray()
        {
            List<String> strings = new List<string>();
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour tour = tours[i];
                if (tour.StartTime < DateTime.MaxValue)
                {
                    strings.Add(tour.Name);
                    strings.Add("--------------------");
                    strings.Add(" ");
                    strings.Add("StartTime: " + tour.StartTime.ToString());
                    strings.Add(" ");
                    foreach (GreasingItem greaseItem in tour.tour)
                    {
                        strings.Add("  Switch: " + greaseItem.Sw.Description + "  +" + greaseItem.Time.ToString());
                    }
                    strings.Add(" ");
                }
                else
                {
                    strings.Add(tour.Name);
                    strings.Add("--------------------");
                    strings.Add(" ");
                    strings.Add(" - Not Scheduled - ");
                    strings.Add(" ");
                    strings.Add(" ");
                }                
            }
            return strings.ToArray();
        }

        /// <summary>
        /// Each tour is drawn independently. random.Next(100) returns 0 to 99, so a probability of
        /// 50 schedules on 51 of 100 draws, 99 or more always schedules, and a negative value never
        /// does. Weekends, holidays and a drawn time already past leave the tour at MaxValue, which
        /// Update never starts.
        /// </summary>
        public void ScheduleGreasing(DateTime day)
        {
            Random random = new Random();
            for (int i = 0; i < tours.Count; i++)
            {
                GreasingTour t = tours[i];
                if (random.Next(100) <= GreasingProbability)
                {

                    if ((Common.Helpers.DateHelper.IsWeekend(day) == false) && (Common.Helpers.DateHelper.IsHoliday(day) == false))
                    {
                        int starttimeseconds;
                        // 32400 to 50399 seconds after midnight is 09:00:00 to 13:59:59; a draw of
                        // 36000 gives 10:00.
                        starttimeseconds = random.Next(32400, 50400);
                        DateTime dt = day.Date.AddSeconds(starttimeseconds);
                        if (simulation.timer.Now < dt)
                        {
                            t.SetStartTime(dt);
                        }
                        else
                        {
                            t.SetStartTime(DateTime.MaxValue);
                        }
                    }
                    else
                    {
                        t.SetStartTime(DateTime.MaxValue);
                    }
                }
                else
                {
                    t.SetStartTime(DateTime.MaxValue);
                }                    
            }
            // Listeners are told once, after every tour has a new start time.
            if (greasingUpdated != null)
            {
                greasingUpdated(this);
            }
        }

        public event GreasingUpdated greasingUpdated;
    }

    /// <summary>
    /// Progress through one tour. Index points at the current switch, and the two targets hold the
    /// next walking and call deadlines, with MaxValue meaning none.
    /// </summary>
    public class GreasingTour
    {
        public LocalizationAgent Loc
        {
            get { return simulation.Loc; }
        }
        
        string name;
        public List<GreasingItem> tour;
        public GreasingItem this[int i]
        {
            get { return tour[i]; }
        }
        public int Count
        {
            get { return tour.Count; }
        }
        public string Name 
        {
            get { return name; }
        }
        /// <summary>
        /// Also written directly by Greasing.Update, which sets it to MaxValue once the tour has
        /// started.
        /// </summary>
        public DateTime startTime;
        public DateTime StartTime
        {
            get { return startTime; }
             internal set { startTime = value; }
        }
        bool active;
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        int index;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public DateTime WalkingTimeTarget = DateTime.MaxValue;
        public DateTime CallTimeTarget = DateTime.MaxValue;
        RenviRen.Simulation.Sim simulation;

        public GreasingTour(string name, RenviRen.Simulation.Sim simulation)
        {
            this.name = name;
            tour = new List<GreasingItem>();            
            Index = 0;
            this.simulation = simulation;
        }

        public void SetStartTime(DateTime dateTime)
        {
            this.StartTime = dateTime;
        }

        public void AddSwitch(Switch sw, int time)
        {
            GreasingItem t = new GreasingItem(time, sw);
            tour.Add(t);
        }

        public override string ToString()
        {
            return Name;
        }

        public GreasingItem Current
        {
            get { return tour[index]; }
        }
        /// <summary>
        /// Stays on the last switch instead of moving past it, so Next never takes Current beyond
        /// the end.
        /// </summary>
        internal void Next()
        {
            if (HasNext())
            {
                Index += 1;
            }
        }
        /// <summary>
        /// True while a switch follows the current one; with three switches it is true at Index 0
        /// and 1 and false at 2.
        /// </summary>
        internal bool HasNext()
        {
            return (Index + 1 < tour.Count);
        }
        /// <summary>
        /// Each request is a new conversation from the greaser to the dispatcher, with THISBOX and
        /// SWITCH macros for the message text. It is dialled at the phone translated from the
        /// current switch, and its result comes back through c_OnResult.
        /// </summary>
        internal void RequestThrow()
        {
            RenviRen.Comm.CommConversation commConversation = new CommConversation(CommConversation.ConversationType.WorkerRequestsSwitchThrown, "Switch Greaser", "Dispatcher Eespe", simulation);
            commConversation.macros = new Dictionary<string, string>();
            commConversation.macros.Add("THISBOX", simulation.ThisBox);
            commConversation.macros.Add("SWITCH", this.Current.Sw.FriendlyName);
            commConversation.OnResult += new CommConversation.CommConversationResult(c_OnResult);
            commConversation.Call(simulation.TranslateSwitchToPhone(this.Current.Sw), CommSystem.Transceivers.Signal, CommSystem.Transceivers.Dispatcher);                
        }
        /// <summary>
        /// Deny deactivates the tour, so Update skips it from then on. Indeterminate retries in 5
        /// to 20 seconds. Ack allows 240 to 360 seconds for the throw, after which Update calls
        /// again through CallTimeTarget.
        /// </summary>
        void c_OnResult(CommConversation.CommResult result)
        {
            if (result == CommConversation.CommResult.Deny)
            {
                Active = false;
                if (simulation.Console != null)
                {
                    simulation.Console.Write("Greasing tour '" + Name + "' has been sent home.", Severity.Debug);
                }
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
                Common.Helpers.RandomProvider rp = new Common.Helpers.RandomProvider();
                CallTimeTarget = simulation.timer.Now.AddSeconds(rp.Range(5, 20));
            }
            if (result == CommConversation.CommResult.Ack)
            {
                Common.Helpers.RandomProvider rp = new Common.Helpers.RandomProvider();
                CallTimeTarget = simulation.timer.Now.AddSeconds(rp.Range(240, 360));
            }
        }
    }
    public class GreasingItem
    {
        /// <summary>
        /// Minutes of walking before this switch is requested, counted from the tour start or from
        /// the previous switch being thrown.
        /// </summary>
        int time;
        public int Time
        {
            get { return time; }
            set { time = value; }
        }
        Switch sw;
        public Switch Sw
        {
            get { return sw; }
            set { sw = value; }
        }

        public GreasingItem(int time, Switch sw)
        {
            Time = time;
            Sw = sw;
        }

        public override string ToString()
        {
            return Sw.ToString() + "  @  " + Time.ToString() + " min";
        }

    }
}
