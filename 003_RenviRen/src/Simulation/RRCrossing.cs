using System;

namespace RenviRen.Simulation
{
    /// <summary>
    /// This class describes a railway crossing with timed closing and opening procedures.
    /// If closed, the crossing may also become unsafe after its alarm has been raised.
    /// </summary>
    class RRCrossing
    {
        /// <summary>
        /// ClosedBroken and Crashed still count as closed for route locking (see IsSafeForRoute),
        /// but only Closed counts as safe.
        /// </summary>
        public enum Mode { Open, Opening, Closed, Closing, ClosedBroken, Crashed};

        /// <summary>
        /// Acknowledged is never set in this class; Silent is restored only when an opening
        /// completes.
        /// </summary>
        public enum Alarm { Silent, Alarm, Acknowledged };

        private Sim simulation;

        /// <summary>
        /// Any text used to briefly describe the grade crossing.
        /// </summary>
        private string description;

        /// <summary>
        /// The left track is used as the reference.
        /// </summary>
        private Track referenceToTrack;

        /// <summary>
        /// Distance in meters as measured from the left end of the reference track.
        /// </summary>
        private int distanceFromTrackLeft;

        /// <summary>
        /// Duration of a normal closure procedure from Open to Closed. In seconds.
        /// </summary>
        private int closingProcedureDuration;

        /// <summary>
        /// From Closed to Open. In seconds.
        /// </summary>
        private int openingProcedureDuration;

        /// <summary>
        /// Duration of the crossing being closed until its alarm alarms. In seconds.
        /// </summary>
        private int alarmTime;

        /// <summary>
        /// True - it had raised its alarm status. False, not.
        /// </summary>
        private bool alarmed;

        /// <summary>
        /// Time after which a closed crossing raises its alarm.
        /// </summary>
        private DateTime maximumClosureExpiryTime;

        /// <summary>
        /// The expiry for becoming unsafe - a random number.
        /// </summary>
        private DateTime timeToBecomeUnsafe;

        /// <summary>
        /// Set only when the crossing first enters Closed through the Status setter, including the
        /// internal change from Closing.
        /// </summary>
        private DateTime timeClosed;

        /// <summary>
        /// When a proceed command is given, we start a countdown to the situation
        /// that when the timers runs out, the crossing has completed the procedure
        /// to become Closed or Open.
        /// </summary>
        private DateTime timeToProceedToNextMode;

        private Mode status;

        private Alarm alarmStatus;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Track ReferenceToTrack
        {
            get { return referenceToTrack; }
            set { referenceToTrack = value; }
        }

        public int DistanceFromTrackLeft
        {
            get { return distanceFromTrackLeft; }
            set { distanceFromTrackLeft = value; }
        }

        /// <summary>
        /// Measured from the right end of the reference track, e.g. a 500 m track with the crossing
        /// at 120 m gives 380. Returns 0 when no track is linked.
        /// </summary>
        public int DistanceFromTrackRight
        {
            get 
            {
                if (referenceToTrack != null)
                {
                    return (referenceToTrack.Length - distanceFromTrackLeft);
                }
                else
                {
                    return 0;
                }
            }
        }

        public int ClosingProcedureDuration { get => closingProcedureDuration; set => closingProcedureDuration = value; }
        
        public int OpeningProcedureDuration { get => openingProcedureDuration; set => openingProcedureDuration = value; }
        
        private int AlarmTime { get => alarmTime; set => alarmTime = value; }
        
        private bool RaisedAlarm { get => alarmed; set => alarmed = value; }
        
        private DateTime MaximumClosureExpiryTime { get => maximumClosureExpiryTime; set => maximumClosureExpiryTime = value; }
        
        private DateTime TimeToBecomeUnsafe { get => timeToBecomeUnsafe; set => timeToBecomeUnsafe = value; }
        
        private DateTime TimeClosed { get => timeClosed; set => timeClosed = value; }
        
        private DateTime TimeToProceedToNextMode { get => timeToProceedToNextMode; set => timeToProceedToNextMode = value; }
        
        public Mode Status 
        { 
            get => status;
            // The closure timestamps are stamped only on a real entry into Closed. Re-setting
            // Closed, or setting it from ClosedBroken or Crashed, keeps the original alarm
            // deadline.
            internal set
            {
                if (value == Mode.Closed)
                {
                    if (status != Mode.Closed && status != Mode.ClosedBroken && status != Mode.Crashed)
                    {
                        TimeClosed = simulation.timer.Now;
                        // Alarm deadline, e.g. closed at 10:00:00 with AlarmTime 300 gives an
                        // alarm after 10:05:00.
                        MaximumClosureExpiryTime = simulation.timer.Now.AddSeconds(AlarmTime);
                    }
                }
                status = value; 
            }
        }
        
        public Alarm AlarmStatus { get => alarmStatus; internal set => alarmStatus = value; }
        
        /// <summary>
        /// Strict check: a broken or crashed crossing is not safe even though it is down.
        /// </summary>
        public bool IsSafe 
        {
            get 
            {
                if (status == Mode.Closed)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Looser than IsSafe, so a route can still be set over a broken or crashed crossing.
        /// </summary>
        public bool IsSafeForRoute
        {
            get
            {
                if (status == Mode.Closed || status == Mode.ClosedBroken || status == Mode.Crashed)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes the field directly, bypassing the Status setter, so TimeClosed and the alarm
        /// deadline are not stamped here.
        /// </summary>
        private void CloseCommand()
        {
            //if the crossing is in the Open state or Opening state, the process of operation must switch
            //into the Closing mode.
            if (status == Mode.Open)
            {
                status = Mode.Closing;
                TimeToProceedToNextMode = simulation.timer.Now.AddSeconds(closingProcedureDuration);
            }
            
            // Reversing mid-opening charges the full opening plus closing time, e.g. 20 s + 30 s
            // gives 50 s, whatever part of the opening had run.
            if (status == Mode.Opening)
            {
                status = Mode.Closing;
                TimeToProceedToNextMode = simulation.timer.Now.AddSeconds(OpeningProcedureDuration + closingProcedureDuration);
            }

        }

        /// <summary>
        /// Verifies whether the crossing should proceed to another state
        /// e.g. completing the closing procedure.
        /// </summary>
        private void CheckForNextOperation()
        {
            if (status == Mode.Closing)
            {
                // Strictly later than the deadline, so the change happens on the first check after
                // the deadline, not at it.
                if (simulation.timer.Now > TimeToProceedToNextMode)
                {
                    // Set through the Status setter, so the alarm deadline is stamped for
                    // this closure.
                    Status = Mode.Closed;
                    return;
                }
            }
            else if (status == Mode.Opening)
            {
                if (simulation.timer.Now > TimeToProceedToNextMode)
                {
                    status = Mode.Open;
                    // Clearing the flag lets the next closure raise its alarm again.
                    RaisedAlarm = false;
                    AlarmStatus = Alarm.Silent;
                    return;
                }
            }
            else if (status == Mode.Closed)
            {
                // The RaisedAlarm guard makes the alarm fire once per closure, so the unsafe
                // deadline is drawn only once.
                if (simulation.timer.Now > MaximumClosureExpiryTime && !RaisedAlarm)
                {
                    RaisedAlarm = true;
                    AlarmStatus = Alarm.Alarm;
                    // Unsafe time drawn between 60 and 600 seconds after the alarm.
                    TimeToBecomeUnsafe = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60, 600));
                }

                // Compares against TimeToBecomeUnsafe only after the alarm has set it.
                if (RaisedAlarm && simulation.timer.Now > TimeToBecomeUnsafe && status != Mode.ClosedBroken)
                {
                    status = Mode.ClosedBroken;
                }
            }
        }

    }
}
