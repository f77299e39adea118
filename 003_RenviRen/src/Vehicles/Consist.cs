/*
 * Simulates one train: where it sits on the track, what its driver perceives ahead, how fast it
 * may and does run, and the radio calls its driver makes. Update, given the current simulated
 * time, rebuilds the queue of tracks ahead, places platform stop markers, reads DriverDistance for
 * the nearest obstacle and a fresh speed profile, refreshes the perceived signal, runs
 * ComputeSpeed and then moves the train along its track queues. The Behind, On and Ahead queues
 * hold tracks behind, under and ahead of the train, and tracks pass from Ahead into On and then
 * into Behind as the train advances. A timer tick handler places deferred calls, and the call
 * result handlers clear the incident flags that ComputeSpeed raised when it tripped the emergency
 * brake. Update returns readyToDie, which becomes true once the train reaches a spawn point while
 * heading away from that point's spawn direction.
 */
using System;
using System.Collections.Generic;
using RenviRen;
using Common.Debug;
using System.ComponentModel;
using RenviRen.Comm;

namespace RenviRen.Vehicles
{
	/// <summary>
	/// 
	/// The Consist is.. a train.
	/// 
	/// Controlled by <see cref="ConsistList"/>
	/// 
	/// </summary>
	[Serializable()]
    public class Consist
    {

        /// <summary>
        /// This occurs when driver stops, as in some way the driver knows there are no more signals to stop the train at, so the driver
        /// has stopped the train in some random location.  The driver will wait before calling the signaller about this, and the time of 
        /// the stop is recorded here.
        /// </summary>
        System.DateTime failureTime = DateTime.MaxValue;
        /// <summary>
        /// If this has a train string in it, then it's probably because the train hasn't been called in for power after the last
        /// catenary outage where the pantograph was down and it sshould probably be called ASAP.
        /// </summary>
        DateTime TimeTargetTrainCallsInForPower = DateTime.MaxValue;

        /// <summary>
        /// Shared simulation context: its timer supplies the current simulated time for every
        /// deadline in this class, and it also provides the random provider, console, timetable
        /// schedule, salary updates, preferences and communication system used below.
        /// </summary>
        RenviRen.Simulation.Sim simulation;

		string train_type;
        public string Train_Type
        {
            get { return train_type; }
            set { train_type = value; }
        }
        string exitFullName;
        public string ExitFullName
        {
            get { return exitFullName; }
            set { exitFullName = value; }
        }
		/// <summary>
		/// Timetabled stops of this train. RemoveMarker sets Visited on an entry once the train has
		/// stopped there, so StopsAtThisStation and StopsAtPlatform stop matching it, while
		/// AtCorrectStation, AtCorrectPlatformInStation and GetDepartureTime ignore Visited and
		/// match any entry.
		/// </summary>
		List<PlatformItem> platformStops;

		public List<PlatformItem> PlatformStops
		{
			get { return platformStops; }
			set { platformStops = value; }
		}

        /// <summary>
        /// Set together when the train starts dwelling at a platform in ComputeSpeed: the signal
        /// then ahead is remembered and waitForSignalAheadOfPlatform is raised. Update reads them
        /// while deciding whether to move the train, lowers the wait flag once that signal shows
        /// proceed, and drops the signal reference on every pass that goes on to move the train.
        /// </summary>
        Signal signalAheadOfPlatform;
        bool waitForSignalAheadOfPlatform;
        /// <summary>
        /// What the driver last read from a signal or a block section ahead, refreshed by Update.
        /// CurrentTargetSpeedPerceived is in metres per second; ComputeSpeed copies it, times 3.6,
        /// into the profile entry of the perceived signal or section, and NextSignalIsSTOP treats a
        /// perceived speed of zero as a stop. CurrentDistancePerceived keeps the distance that
        /// NextSignalAheadOfTrain reported.
        /// </summary>
        Signal CurrentSignalPerceived;
        Track CurrentSectionPerceived;
        double CurrentDistancePerceived;
        double CurrentTargetSpeedPerceived;
        /// <summary>
        /// Defect flags raised by the Trigger methods. DefectiveEmergencyBrake also selects the
        /// brake defect call in ComputeSpeed once the train has come to rest, and ComputeSpeed's
        /// follow-up branch clears it while a call is open.
        /// </summary>
        bool FullPowerLoss;
        bool PartialPowerLoss;
        bool DefectiveEmergencyBrake;

		VehiclePhysics physics;
        public VehiclePhysics Physics
        {
            get { return physics; }
            set { physics = value; }
        }

		/// <summary>
		/// A buffering container for determining stopping distances from the braking curve.
		/// </summary>
		const double STOPBUFFER = 10;
        /// <summary>
        /// I don't believe this buffer is necessary.
        /// </summary>
        const double SMALLBUFFER = 0.5D;

        /// <summary>
        /// Speed of 40 km/h above which a train coasts towards a stop.
        /// </summary>
		const double PRESTOPLIMIT = 11.111D;
		
		/// <summary>
		/// The variable controls the time a train will spend at a station. it specifies the minimum time / 100%.
		/// </summary>
		const int MINSTATIONDWELLINGTIMEAT100 = 120;

		/// <summary>
		/// The variable controls the time a train will spend at a station. it specifies the maximum time / 100%
		/// </summary>
		const int MAXSTATIONDWELLINGTIMEAT100 = 480;

        /// <summary>
        /// Average visibility of the driver, in metres.
        /// </summary>
        public const double averageVisibility = 5000;

        /// <summary>
        /// This holds the date and time when the train driver realises that his train has been
        /// stopped and waiting for an extended period of time.  This is particularly the case for
        /// passenger trains that have stopped at platforms.  Freight trains will usually take a 
        /// more liberal time to do this.
        /// </summary>
        bool waitingToCallAboutBeingStopped;
        /// <summary>
        /// Raised by Update when it schedules a call for a train standing at a stop, so the call
        /// time is drawn only once per stop. Update lowers it again, with the call time, when the
        /// next signal no longer reads as stop, and ComputeSpeed lowers it as soon as the train
        /// moves; an acknowledged call leaves it raised, which keeps a second call from being
        /// scheduled at the same stop.
        /// </summary>
        public bool WaitingToCallAboutBeingStopped
        {
            get { return waitingToCallAboutBeingStopped; }
            set { waitingToCallAboutBeingStopped = value; }
        }
        /// <summary>
        /// This is the DateTime at which the driver will feel and trigger the call to the signaller about the stopping situation.
        /// </summary>
        DateTime timeToCallAboutBeingStopped;
        /// <summary>
        /// DateTime.MaxValue means no call is pending, and the constructor starts it there.
        /// timer_OnTick places the call once this time has passed and resets it to MaxValue first,
        /// so each deadline produces a single call.
        /// </summary>
        public DateTime TimeToCallAboutBeingStopped
        {
            get { return timeToCallAboutBeingStopped; }
            set { timeToCallAboutBeingStopped = value; }
        }
        /// <summary>
        /// This is the DateTime at which the train stopped at the signal.
        /// </summary>
        DateTime timeAtWhichTrainStopped;

        /// <summary>
        /// Recorded when a long-stop call is scheduled; CallInForStoppedLongTime reports the
        /// minutes elapsed since then, and an acknowledged call moves it to DateTime.MaxValue.
        /// </summary>
        public DateTime TimeAtWhichTrainStopped
        {
            get { return timeAtWhichTrainStopped; }
            set { timeAtWhichTrainStopped = value; }
        }

        /// <summary>
        /// This is the date and time of a call in relating ot the train having been stopped for a long period of time at
        /// a signal and whether it's time that the signaller verified the position of the stop.  This is of a more general 
        /// category of misconduct where there are long term delays to train operations.
        /// </summary>
        DateTime timeToCallAboutBeingStoppedforWrongSignalDirection;

        /// <summary>
        /// Earliest time for the wrong-destination call at a signal. Nothing assigns it before the
        /// first such call, so it starts at DateTime.MinValue and the first check in Update passes
        /// at once; the call parks it at MaxValue and the result handler sets the next retry time.
        /// </summary>
        public DateTime TimeToCallAboutBeingStoppedforWrongSignalDirection
        {
            get { return timeToCallAboutBeingStoppedforWrongSignalDirection; }
            set { timeToCallAboutBeingStoppedforWrongSignalDirection = value; }
        }


        /// <summary>
        /// With change of speed due to stopping or restarting
        /// </summary>
        public event ConsistStopStartChange onStopOrStart;
       
        /// <summary>
        /// Raised by ComputeSpeed when the train runs off catenary, into earthed catenary, into a
        /// possession or onto a track for another destination, and by
        /// TriggerDefectiveEmergencyBrake; the call result handlers and the overspeed case in
        /// ComputeSpeed lower it.
        /// </summary>
        bool emergencyBrakeTriggered;
        /// <summary>
        /// This is the primary flag for determining whether the train emergency brake has been triggered.
        /// </summary>
        public bool EmergencyBrakeTriggered
        {
            get { return emergencyBrakeTriggered; }
            set
            {
                
                emergencyBrakeTriggered = value;
                // Each assignment of false, even when the brake was already released, pushes back
                // the time before the brakes let go: the physics release time plus a random 10 to
                // 20 seconds, with Math.Max guarding the lower bound. Example: a release time of
                // 30 s and a draw of 15 give a 45 s hold, during which ComputeSpeed keeps the
                // train in ReleasingBrakes instead of motoring.
                if (emergencyBrakeTriggered == false)
                {
                    brakesAreNotReleasedBeforeTime = simulation.timer.Now.AddSeconds(Physics.TimeReleaseEmergencyBrake + Math.Max(simulation.RandomProvider.Next(10,20),10) );
                }
            }
        }

        /// <summary>
        /// Raised by ComputeSpeed when the train moves onto a track under possession without leave;
        /// while raised it selects the possession call once the train stops, and an Allow result
        /// lowers it.
        /// </summary>
        public bool didRunInToPossession;
        public bool DidRunInToPossession
        {
            get { return didRunInToPossession; }
            set { didRunInToPossession = value; }
        }

        /// <summary>
        /// Raised by ComputeSpeed when a raised pantograph leaves catenary; it selects the
        /// leave-catenary call once the train stops, and ComputeSpeed lowers the field again when
        /// the pantograph is still up over catenary.
        /// </summary>
        public bool didRunAwayFromCatenary;
        /// <summary>
        /// Driver called away from catenary on analogue trains.
        /// If the option of requiring train to be catenary fitted is configured.
        /// </summary>
        public bool DidRunAwayFromCatenary
        {
            get { return didRunAwayFromCatenary; }
            set { didRunAwayFromCatenary = value; }
        }
        /// <summary>
        /// Raised by ComputeSpeed when a raised pantograph meets earthed catenary. After the train
        /// stops, the earthing call is chosen only when the pantograph is down, and ComputeSpeed
        /// lowers this flag when it asks for power to be restored.
        /// </summary>
        public bool didRunInToEarthedCatenary;
        public bool DidRunInToEarthedCatenary
        {
            get { return didRunInToEarthedCatenary; }
            set { didRunInToEarthedCatenary = value; }
        }

        /// <summary>
        /// An engineering train that is running on sight may move onto a possession without
        /// ComputeSpeed tripping the emergency brake.
        /// </summary>
        public bool isEngineeringTrain;
        public bool IsEngineeringTrain
        {
            get { return isEngineeringTrain; }
            set { isEngineeringTrain = value; }
        }

        /// <summary>
        /// Triples the emergency deceleration in ComputeSpeed; when the train has stopped with no
        /// other incident flag raised, ComputeSpeed lowers it and releases the brake without
        /// placing any call.
        /// </summary>
        public bool wasInOverspeedSituation;
        public bool WasInOverspeedSituation
        {
            get { return wasInOverspeedSituation; }
            set { wasInOverspeedSituation = value; }
        }

        /// <summary>
        /// Raised when the possession call returns Allow, so ComputeSpeed does not brake again on
        /// the same possession; ComputeSpeed lowers it only after neither the front nor the rear
        /// track of the train is under possession.
        /// </summary>
        bool mayProceedOutOfPossession;
        public bool MayProceedOutOfPossession
        {
            get { return mayProceedOutOfPossession; }
            set { mayProceedOutOfPossession = value; }
        }

        /// <summary>
        /// TrainIsSendInWrongDirection marks that the train reached a track leading to another
        /// destination and braked; TrainContinuesInWrongDirection marks that it was told to carry
        /// on. While the latter is set, ComputeSpeed skips the wrong-destination salary update and
        /// signals leading elsewhere no longer read as stop. Both are lowered when the front track
        /// leads to the train's own destination.
        /// </summary>
        bool trainIsSendInWrongDirection;
        public bool TrainIsSendInWrongDirection
        {
            get { return trainIsSendInWrongDirection; }
            set { trainIsSendInWrongDirection = value; }
        }

        bool trainContinuesInWrongDirection;
        public bool TrainContinuesInWrongDirection
        {
            get { return trainContinuesInWrongDirection; }
            set { trainContinuesInWrongDirection = value; }
        }
        /// <summary>
        /// Raised in Update just before the wrong-exit call is placed and lowered by its result
        /// handler, so only one such call is open at a time.
        /// </summary>
        bool callingAboutSignalWrongExit;
        public bool CallingAboutSignalWrongExit
        {
            get { return callingAboutSignalWrongExit; }
            set { callingAboutSignalWrongExit = value; }
        }

        public bool pantoGraph;
        public bool PantoGraph
        {
            // Reads the pantograph state from Physics, which the handlers and ComputeSpeed change
            // directly; the setter keeps the local field in step, but the getter never reads that
            // field.
            get { return Physics.PantographIsUp;}
            set {
                pantoGraph = value;
                Physics.PantographIsUp = value;
            }
        }
        /// <summary>
        /// Deadline for the call asking for power after an outage: timer_OnTick places
        /// CallInForPowerAfterReturn once it passes, and a Deny result sets a new one 600 to 800 s
        /// ahead.
        /// </summary>
        public DateTime TimeTargetTrainPower
        {
            get { return TimeTargetTrainCallsInForPower; }
            set { TimeTargetTrainCallsInForPower = value; }
        }
        string headedTowards;
        public string HeadedTowards
        {
            get { return headedTowards; }
            set { headedTowards = value; }
        }

        /// <summary>
        /// ComputeSpeed motors only after this time has passed; before it, the train stays in
        /// ReleasingBrakes with no positive acceleration. The constructor starts it at the current
        /// time so a new train may motor at once.
        /// </summary>
        private DateTime brakesAreNotReleasedBeforeTime;
        /// <summary>
        /// Used to give a delayed response time between brake release command and brake release on the train.
        /// </summary>
        public DateTime BrakesAreNotReleasedBeforeTime
        {
            get { return brakesAreNotReleasedBeforeTime; }
            set { brakesAreNotReleasedBeforeTime = value; }
        }


        /// <summary>
        /// This is used to trigger events whenever the train has started again.
        /// </summary>
        bool wasStanding;
        /// <summary>
        /// Lets ComputeSpeed raise onStopOrStart once per stop and once per restart instead of on
        /// every step the train stands or runs.
        /// </summary>
        public bool WasStanding
        {
            get { return wasStanding; }
            set { wasStanding = value; }
        }

        /// <summary>
        /// True while the driver has a call open. ComputeSpeed places a new incident call only when
        /// it is false and clears it as soon as the train moves; the result handlers clear it when
        /// the matter is settled.
        /// </summary>
        bool driverCommunication;
        public bool DriverCommunication
        {
            get { return driverCommunication; }
            set { driverCommunication = value; }
        }


        bool runningOnSight;
        /// <summary>
        /// True when the driver is running on sight.
        /// </summary>
        [Description("True when the driver is running on sight.")]
        [Category("Driver")]
        public bool RunningOnSight
        {
            get { return runningOnSight; }
            set { runningOnSight = value; }
        }
        /// <summary>
        /// Speed profile ahead, rebuilt by DriverDistance on every moving pass: each entry pairs a
        /// distance ahead of the front with a speed in km/h, a name and the observed object.
        /// DriverDistance clears it with the current signal speed in km/h, and ComputeSpeed reads
        /// profile[0].Speed as the authority to travel and builds braking curves from consecutive
        /// entries.
        /// </summary>
        public TrackProfile profile;
        public TrackProfile Profile
        {
            get { return profile; }
        }

		/// <summary>
		/// The markers that identify station stop, junction etc..
		/// </summary>
		List<MovementMarker> markers;
		

        /// <summary>
        /// The maximum speed attainable by this vehicle definition.
        /// </summary>
        double maxTechAllowed;
        /// <summary>
        /// Stored in metres per second; the constructor divides the km/h value it receives by 3.6,
        /// so 160 becomes about 44.4.
        /// </summary>
        public double MaxTechAllowed
        {
            get { return maxTechAllowed; }
            set
            {
                maxTechAllowed = value;
            }
        }
        /// <summary>
        /// This is true if the train as acceleration authority.  That would be true if the driver was normally
        /// observing a signal and would now accelerate.
        /// </summary>
        bool accelAuth;
        /// <summary>
        /// Same as Acceleration Authority.
        /// </summary>
        public bool AccelAuthorized
        {
            get { return accelAuth; }
            set { accelAuth = value; }
        }
        /// <summary>
        /// Stores the signal speed without braking profile processing.
        /// </summary>
        double currentSignalSpeed;
        /// <summary>
        /// In metres per second. Update sets it when the front passes a signal or moves onto a new
        /// track, DriverDistance seeds the profile with it times 3.6 and compares every track limit
        /// ahead against it.
        /// </summary>
        public double CurrentSignalSpeed
        {
            get
            {
                return currentSignalSpeed;
            }
            set
            {
                currentSignalSpeed = value;
            }
        }
        /// <summary>
        /// Reads the visibility after environental factors.
        /// </summary>
        public double CurrentVisibility
        {
            get
            {
                // Starts from averageVisibility, adds a random offset from -50 to 49 metres, and
                // halves the result when the simulated hour is before 8. Example: a draw of 20 at
                // 06:00 gives (5000 + 20) × 0.5 = 2510 m. DriverDistance uses this as the sight
                // limit before signals and trains ahead shorten it.
                double visibility = averageVisibility;
                Random randomVis = new Random();
                visibility += randomVis.Next(-50, 50);
                DateTime now = simulation.timer.Now;
                if (now.Hour < 8)
                {
                    if (simulation.timer.Now.Hour < 20)
                    {
                        visibility *= 0.5;
                    }
                }
                return visibility;
            }
        }

        /// <summary>
        /// Tracks behind the train.
        /// </summary>
        ConsistQueue behind;
        /// <summary>
        /// Tracks under the train.
        /// </summary>
        ConsistQueue on;
        /// <summary>
        /// Tracks ahead of the train.
        /// </summary>
        ConsistQueue ahead;

        /// <summary>
        /// This value is set to a future date when the consist will automatically die.
        /// </summary>
		DateTime timeOut;
        /// <summary>
        /// This value is set to a future date when the consist will automatically die.
        /// </summary>
		public DateTime TimeOut
        {
            // Update leaves the train where it is while this lies in the future; SetTimeOut sets
            // it for the platform dwell and after a brake defect clears.
            get { return timeOut; }
            set { timeOut = value; }
        }


        /// <summary>
        /// Returned by Update; set only when the train is down to one spawn-point track while
        /// travelling against that point's spawn direction.
        /// </summary>
        bool readyToDie = false;

        /// <summary>
		/// Is true when this object is ready to die.
		/// </summary>
		public bool ReadyToDie
        {
            get { return readyToDie; }
            set { readyToDie = value; }
        }

        /// <summary>
        /// The date and time the process of going through the station stop actions first begin.
        /// These are the actions by the driver such as proceeding out of the station.
        /// We're going to use this value to help us understand the time it takes to process departing a station.
        /// </summary>
        DateTime stationDepartTime = DateTime.MinValue;

		/// <summary>
		/// Departure time at the current platform, taken from GetDepartureTime; Update does nothing
		/// while it lies in the future. DateTime.MinValue, the start value and the result when no
		/// stop matches, never holds the train.
		/// </summary>
		public DateTime StationDepartTime
		{
			get { return stationDepartTime; }
			set { stationDepartTime = value; }
		}

        bool fac;
        public bool FAC
        {
            get { return fac; }
            set { fac = value; }
        }

        /// <summary>
        /// Internal spawning of consist.
        /// </summary>
        int spawnOnce = 1;

        /// <summary>
        /// Need to track if the driver is currently looking.
        /// </summary>
        bool DriverLooking = true;

        /// <summary>
        /// Stores identity, length and direction, converts the maximum speed from km/h to m/s,
        /// creates empty track queues, marker list and profile, and subscribes to the simulation
        /// timer so deferred calls can fire. The long-stop deadline starts at DateTime.MaxValue so
        /// no call fires before a stop is seen. SpawnTrack is not set here; setting it later runs
        /// FindStartSignal with the spawn direction stored here.
        /// </summary>
        public Consist(RenviRen.Simulation.Sim simulation, Type type, string ID, int length, double MaxTechAllowed, Direction spawnDirection, bool IsEngineeringTrain, string HeadedTowards, bool FAC)
        {
            this.simulation = simulation;
            this.MaxTechAllowed = MaxTechAllowed / 3.6;
            this.type = type;
            this.ID = ID;
            this.length = length;
            this.spawnDirection = spawnDirection;
            direction = spawnDirection;
            this.IsEngineeringTrain = IsEngineeringTrain;
            this.FAC = FAC;
            headedTowards = HeadedTowards;
            brakesAreNotReleasedBeforeTime = simulation.timer.Now;
            markers = new List<MovementMarker>();
            behind = new ConsistQueue();
            on = new ConsistQueue();
            ahead = new ConsistQueue();
            profile = new TrackProfile();
            // Kill removes this same handler, so a removed train stops receiving ticks.
            simulation.timer.OnTick += new Common.Helpers.SimTimerTick(timer_OnTick);
            TimeToCallAboutBeingStopped = DateTime.MaxValue;
            PlatformStops = new List<PlatformItem>();
        }

        /// <summary>
        /// Places the two deferred calls whose deadlines have passed. Each deadline is reset to
        /// DateTime.MaxValue before its call is made, so a deadline produces one call even though
        /// ticks keep arriving; the result handlers may set a new deadline.
        /// </summary>
        void timer_OnTick(object sender, EventArgs e)
        {
            if (TimeTargetTrainPower < simulation.timer.Now)
            {
                TimeTargetTrainPower = DateTime.MaxValue;
                CallInForPowerAfterReturn();
            }
            if (TimeToCallAboutBeingStopped < simulation.timer.Now)
            {
                TimeToCallAboutBeingStopped = DateTime.MaxValue;
                CallInForStoppedLongTime();
            }
        }

        string observedSignalIncVisibility = ""; // Used to hold the visibility aspect for display purposes.

        /// <summary>
        /// Records what the driver most recently observed as is impacted on by visibility factors.
        /// </summary>
        [Category("Driver Perception")]
        [Description("The nearest signal observed by the driver, if any. INCLUDES Visibility Considerations.")]
        public string ObservedSignalIncVisibility
        {
            get { return observedSignalIncVisibility; }
            set { observedSignalIncVisibility = value; }
        }

        string observedBlockSectionIncVisibility; // Used to hold the visibility aspect for display purposes.

        /// <summary>
        /// Records what the driver most recently observed as is impacted on by visibility factors.
        /// </summary>
        [Category("Driver Perception")]
        [Description("The nearest block signal observed by the driver, if any. INCLUDES Visibility Considerations.")]
        public string ObservedBlockSectionIncVisibility
        {
            get { return observedBlockSectionIncVisibility; }
            set { observedBlockSectionIncVisibility = value; }
        }

        string observedSignalDistanceIncVisibility; // Used to hold the distance value for display purposes.
        /// <summary>
        /// Records what the driver most recently observed as is impacted on by visibility factors.
        /// </summary>
        [Category("Driver Perception")]
        [Description("The nearest signal/blocksignal distance observed by the driver, if any. INCLUDES Visibility Considerations.")]
        public string ObservedSignalDistanceIncVisibility
        {
            get { return observedSignalDistanceIncVisibility; }
            set { observedSignalDistanceIncVisibility = value; }
        }

		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		string observedSignal;
		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		[Description("The nearest signal observed by the driver, if any.")]
		[Category("Driver")]
		public string ObservedSignal
		{
			get { return observedSignal; }
			set { observedSignal = value; }
		}

		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		string observedConsist;
		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		[Category("Driver")]
		[Description("The nearest consist observed by the driver, if any.")]
		public string ObservedConsist
		{
			get { return observedConsist; }
			set { observedConsist = value; }
		}
		string observedMarker;
		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		[Description("The nearest marker observed by the driver, if any.")]
		[Category("Driver")]
		public string ObservedMarker
		{
			get { return observedMarker; }
			set { observedMarker = value; }
		}
		string observedBlockOccupation;
		/// <summary>
		/// Records what the driver most recently observed.
		/// </summary>
		[Category("Driver")]
		[Description("The nearest occupied block ahead observed by the driver, if any.")]
		public string ObservedBlockOccupation
		{
			get { return observedBlockOccupation; }
			set { observedBlockOccupation = value; }
		}
        /// <summary>
        /// Used by the train to find out how far it is to delayed processing and to measure
        /// the consist's stopping distance.
        /// </summary>
		[Description("Tracks ahead of the train.")]
		[Category("Physics")]
        public ConsistQueue Ahead
        {
            get { return ahead; }
        }

		[Category("Physics")]
		[Description("Tracks under the train.")]
		public ConsistQueue On
        {
            get { return on; }
        }

		[Description("Location of the front of the train.")]
		[Category("Physics")]
		public Track Head
        {
            // The front of the train lies on the last track of On; this returns the first track
            // queued ahead of it, or null when Ahead is empty.
            get { return (ahead.Count > 0) ? ahead.Peek(0) : null; }
        }

        /// <summary>
        /// Current velocity in metres per second
        /// </summary>
        double speed;
        /// <summary>
        /// Default = 0.0D
        /// </summary>
		[Category("Physics")]
		[Description("Speed of the train, in m/s.")]
		public double Speed
        {
			get { return speed; }
			set
			{
				if ((speed > 0.0D) && (value == 0.0D))
				{
					speed = value;
				}
				if ((speed == 0.0D) && (value > 0.0D))
				{
					speed = value;
				}
				speed = value;
			}
        }   
        

        /// <summary>
        /// Text Identification string of the consist.
        /// </summary>
        string id;
        /// <summary>
        /// Text Identification string of the consist.
        /// </summary>
		[Category("Basic Properties")]
		[Description("Identification string of the consist.")]
		public string ID
        {
            get { return id; }
            set { id = value; }
        }


        Type type;
        [Description("Speed of the train, in m/s.")]
        [Category("Basic Properties")]
        public Type ConsistType
        {
            get { return type; }
            set { type = value; }
        }
      
        /// <summary>
        /// Current acceleration in metres per second per second.
        /// </summary>
        double acceleration;
        /// <summary>
        /// Acceleration used by the physics engine.
        /// </summary>
		[Category("Physics")]
		[Description("Acceleration of the train, in m/s².")]
		public double Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }
		/// <summary>
		/// Current driving mode. 
		/// </summary>
		Mode mode;
		/// <summary>
		/// Current driving mode, used to control mode status variable.
		/// </summary>
		[Category("Physics")]
		[Description("Controls whether the consist is motoring or braking.")]
		public Mode ConsistMode
		{
			get { return mode; }
			set
			{
				// A request to brake while stopped or coasting is stored as ReleasingBrakes
				// instead, and the brakes are held until now plus Physics.TimeReleaseBrakes.
				// Example: a release time of 5 s set at 10:00:00 keeps ComputeSpeed from motoring
				// until 10:00:05. Braking from any other mode, and every other mode, is stored as
				// asked.
				if (value == Mode.Braking)
				{
					if (mode == Mode.Stopped || mode == Mode.Coasting)
					{
						BrakesAreNotReleasedBeforeTime = simulation.timer.Now.AddSeconds(Physics.TimeReleaseBrakes);
						value = Mode.ReleasingBrakes;
					}
				}
				mode = value;
			}
		}
		/// <summary>
		/// The length of the train measured in metres.
		/// </summary>
        int length;
        /// <summary>
        /// Meters that the train is in front of X position
        /// </summary>
		[Description("Length of the train, in metres.")]
		[Category("Basic Properties")]
		public int Length
        {
            get { return length; }
            set { length = value; }
        }
        /// <summary>
        /// The track from which this object was spawned
        /// </summary>
        Track spawnTrack;
        /// <summary>
        /// The track from which this object was spawned
        /// </summary>
		[Description("Track from where consist was spawned.")]
		[Category("Physics")]
		public Track SpawnTrack
        {
            // Setting the spawn track runs FindStartSignal with SpawnDirection, so the direction
            // must be set first, as the constructor does.
            get { return spawnTrack; }
            set { spawnTrack = value; FindStartSignal(SpawnDirection); }
        }
        /// <summary>
        /// The direction from which this object was spawned
        /// </summary>
        Direction spawnDirection;
        /// <summary>
        /// The direction from which this object was spawned
        /// </summary>
		[Description("Direction of travel when spawned.")]
		[Category("Physics")]
		public Direction SpawnDirection
        {
            get { return spawnDirection; }
            set { spawnDirection = value; }
        }

        /// <summary>
        /// How many meters we moved from the x position of the track on which we are on.
        /// </summary>
        double distance;
        /// <summary>
        /// How many meters we moved from the x position of the track on which we are on.
        /// </summary>
		[Category("Physics")]
		[Description("Distance travelled on the current track.")]
		public double Distance
        {
            get { return distance; }
            set { distance = value; }
        }
        /// <summary>
        /// The direction of travel of the consist.
        /// </summary>
        Direction direction;
        /// <summary>
        /// The direction of travel of the consist.
        /// </summary>
        public Direction CurrentDirection
        {
            get { return direction; }
            set { direction = value; }
        }
        /// <summary>
        /// The simulated time this object was last moved or updated
        /// </summary>
        DateTime lastUpdate;
        /// <summary>
        /// The simulated time this object was last moved or updated
        /// </summary>
		[Description("DateTime of when object was last moved or updated.")]
		[Category("Physics")]
		public DateTime LastUpdate
        {
            get { return lastUpdate; }
            internal set { lastUpdate = value; }
        }

        /// <summary>
        /// The length of time between updates in seconds.
        /// </summary>
        double interval;
        /// <summary>
        /// The length of time between updates in seconds.
        /// </summary>
		[Category("Physics")]
		[Description("The length of time between updates, in seconds.")]
		public double Interval
        {
            get { return interval; }
            set { interval = value; } // internal backingstore
        }
        /// <summary>
        /// The consist's route
        /// </summary>
        RenviRen.Routes.Route route;
        /// <summary>
        /// The consist's route
        /// </summary>
		[Category("Physics")]
		[Description("The consist's current route.")]
		public RenviRen.Routes.Route ConsistRoute
        {
			// Assigning a route appends its tracks to Ahead without removing what is already
			// queued, after putting the spawn track into On the first time a route or start search
			// runs. A null route is stored and nothing is queued.
			get { return route; }
			set
			{
				route = value;
				if (route != null)
				{
					// spawnOnce is shared with FindStartSignal, so the spawn track enters On only
					// once, whichever of the two runs first.
					if (spawnOnce != 0)
					{
						on.Enqueue(SpawnTrack);
					}
					spawnOnce = 0;
					foreach (RenviRen.Routes.RouteItem ri in route.Items)
					{
						if (ri.AsObject is Track)
						{
							ahead.Enqueue(ri.AsTrack);
						}
					}
					// An automatic block section is appended in travel order: from index 0 upwards
					// and then its Right end track when its flag is Right, the reverse and then
					// its Left end track when Left. Any other flag appends nothing and only writes
					// a severe console message.
					if (route.AutomaticBlockSection != null)
					{
						if (route.AutomaticBlockSection.DirectionFlag == RenviRen.Direction.Right)
						{
							for (int x = 0; x < route.AutomaticBlockSection.Count; x++)
							{
								ahead.Enqueue(route.AutomaticBlockSection.Tracks[x]);
							}
							ahead.Enqueue(route.AutomaticBlockSection.Right);
						}
						else if (route.AutomaticBlockSection.DirectionFlag == RenviRen.Direction.Left)
						{
							for (int x = route.AutomaticBlockSection.Count - 1; x >= 0; x--)
							{
								ahead.Enqueue(route.AutomaticBlockSection.Tracks[x]);
							}
							ahead.Enqueue(route.AutomaticBlockSection.Left);
						}
						else
						{
							if (simulation.Console != null)
							{
								simulation.Console.Write("Route " + route.ToString() + " has automatic block section " + route.AutomaticBlockSection.Description + " but the flag is Neutral!", Severity.Severe);
							}
						}
					}
				}
			}
        }

		[Description("Last Update time, Second portion.")]
		[Category("Physics")]
		public int LastUpdatedSec
        {
            get { return lastUpdate.Second; } // read-only
        }

		[Category("Physics")]
		[Description("Last Update time, Millisecond portion.")]
		public int LastUpdatedMilliSec
        {
            get { return lastUpdate.Millisecond; } // read-only
        }

        /// <summary>
        /// The target speed in metres per second
        /// </summary>
        double permitted;
		/// <summary>
		/// The target speed in metres per second
		/// </summary>
		[Description("Permitted Speed of the train.")]
		[Category("Physics")]
		public double Permitted
        {
			get { return permitted; }
			set { permitted = value; }
        }
        
        /// <summary>
        /// Deceleration as used by the Physics engine.
        /// </summary>
		[Category("Physics")]
		[Description("Brake deceleration of the train, in m/s².")]
		public double BrakeDecel
        {
			// Normal deceleration from Physics in m/s², or 0 when no physics object is attached.
			get { return (Physics != null) ? Physics.NormalDeceleration : 0.0d; }
        }

        /// <summary>
        /// This is "true" when the train has stopped BEHIND ANOTHER TRAIN. It is used to control movement out of a signal as the signal won't go to proceed again until the train goes.
        /// </summary>
        bool stoppedForTrain = false;
		/// <summary>
		/// This is "true" when the train has stopped BEHIND ANOTHER TRAIN. It is used to control movement out of a signal as the signal won't go to proceed again until the train goes.
		/// </summary>
		[Description("Value used to control if this train is stopped while waiting for a signal to go to 'Proceed' after having stopped behind a train.")]
		[Category("Physics")]
		public bool StoppedForTrain
        {
			// Set by Update when the train stands within 0.1 m of the nearest obstacle, and
			// cleared when a proceed signal is seen, when the nearest object is a marker or when
			// nothing is seen. While set, ComputeSpeed coasts with zero acceleration.
			get { return stoppedForTrain; }
			set
			{
				if (stoppedForTrain != value)
				{
					stoppedForTrain = value;
				}
			}
        }

        /// <summary>
        /// Nearest signal found by DriverDistance, or null; the wrong-exit call, the long-stop call
        /// and the platform dwell read it.
        /// </summary>
        public Signal signalAhead;
		/// <summary>
		/// Target speed of signal ahead, for display purposes.
		/// </summary>
		[Category("Signalling")]
		[Description("Target speed of the next signal, in km/h.")]
		public string SignalSpeedAhead
        {
            // Shows -1 when no signal or section is found on the front track or in Ahead.
            get {
                double distance = 0;
                return NextSignalSpeed(ref distance).ToString(); } // readonly property for data binding
        }
        /// <summary>
        /// Distance to signal ahead, for display purpuses
        /// </summary>
		[Description("Distance to next signal, in m.")]
		[Category("Signalling")]
		public string SignalDistanceAhead
        {
            get {
                double distance = 0;
                this.NextSignalSpeed(ref distance);
                return distance.ToString();
            } // readonly property for data binding
        }
        /// <summary>
        /// Current speed of track under consist for display purposes
        /// </summary>
		[Category("Signalling")]
		[Description("Lowest track speed, in km/h.")]
		public string LowestTrackSpeedUnderTrain
        {
            // Shows Int32.MaxValue when the train occupies no track.
            get { return LowestUnderTrain().ToString(); } // readonly property for data binding
        }

        /// <summary>
        /// Finds the next signal that directly affects the consist.
        /// We assume Consist.On is never empty
        /// </summary>
        private void FindStartSignal(Direction direction)
        {
            // Runs when SpawnTrack is set. If the spawn track carries a signal facing the given
            // direction, nothing is queued. Otherwise, when a section leads off in that direction,
            // the spawn track enters On once and the section's tracks, then its end track, are
            // appended to Ahead in travel order, skipping any already in Behind or On.
            if (direction == Direction.Right)
            {
                if (SpawnTrack.RightSignal != null)
                    return;
                // else it is none, still need to discover the longest straight to move to
                if (SpawnTrack.sectionRight != null)
                {
                    if (spawnOnce != 0)
                    {
                        on.Enqueue(SpawnTrack);
                    }
                    spawnOnce = 0;
                    for (int i = 0; i < SpawnTrack.sectionRight.Tracks.Count; i++)
                    {
                        if (behind.Contains(SpawnTrack.sectionRight.Tracks[i]) == false && on.Contains(SpawnTrack.sectionRight.Tracks[i]) == false)
                        {
                            ahead.Enqueue(SpawnTrack.sectionRight.Tracks[i]);
                        }
                    }
                    if (behind.Contains(SpawnTrack.sectionRight.Right) == false && on.Contains(SpawnTrack.sectionRight.Right) == false)
                    {
                        ahead.Enqueue(SpawnTrack.sectionRight.Right);
                    }
                }
            }
            else
            {
                if (SpawnTrack.LeftSignal != null)
                    return;
                // else it is none, still need to discover the longest straight to move to
                if (SpawnTrack.sectionLeft != null)
                {
                    if (spawnOnce != 0)
                    {
                        on.Enqueue(SpawnTrack);
                    }
                    spawnOnce = 0;

                    // Travelling left, the section is walked from its last index down to 0 so that
                    // Ahead stays in travel order.
                    for (int i = SpawnTrack.sectionLeft.Tracks.Count - 1; i >= 0; i--)
                    {
                        if (behind.Contains(SpawnTrack.sectionLeft.Tracks[i]) == false && on.Contains(SpawnTrack.sectionLeft.Tracks[i]) == false)
                        {
                            ahead.Enqueue(SpawnTrack.sectionLeft.Tracks[i]);
                        }
                    }
                    if (behind.Contains(SpawnTrack.sectionLeft.Left) == false && on.Contains(SpawnTrack.sectionLeft.Left) == false)
                    {
                        ahead.Enqueue(SpawnTrack.sectionLeft.Left);
                    }
                }
            }
        }

        private void DriverSeesSignal(Signal signal)
        {
            // A proceed signal ends the wait behind another train and, when it has a route
            // attached, hands that route to ConsistRoute, which appends the route's tracks to
            // Ahead.
            if (signal.IsProceed)
            {
                if (StoppedForTrain)
                {
                    StoppedForTrain = false;
                }
                if (signal.AttachedRoute != null)
                {
                    ConsistRoute = signal.AttachedRoute;
                }
            }
        }

        private void DriverSeesConsist(Consist consist)
        {
            // Coupling happens only when both trains stand still and the schedule orders these two
            // IDs to couple; the consist list then joins them under the new ID and direction that
            // the schedule gives.
            if ((consist.Speed == 0.0D) && (this.Speed == 0.0D) && (simulation.schedule.CoupleOrder(ID, consist.ID) == true))
            {
                simulation.consistList.Couple(this, consist, simulation.schedule.CoupleNewID(this.ID, consist.ID), simulation.schedule.CoupleNewDirection(this.ID, consist.ID));
            }


        }


        /// <summary>
        /// Replaces the under-train queue wholesale; Distance is left as it is and is read against
        /// the new queue from then on.
        /// </summary>
        public void AttachTracks(ConsistQueue on)
        {
            this.on = on;
        }

        /// <summary>
        /// Used by the console only for reversing a station.
        /// </summary>
        public void InitiateReversal()
        {
            // Only a standing train reverses. Distance runs from the start of On to the rear of
            // the train, so the mirrored rear offset is On.Length minus the old front offset.
            // Example: On.Length 300, Distance 50, Length 100 put the front at 150; afterwards
            // Distance is 150, the new front is at 250, and the 50 m that lay behind the old rear
            // now lie ahead.
            if (speed == 0.0D)
            {
                if (CurrentDirection == Direction.Right)
                {
                    distance = on.Length - distance - length;
                }
                else
                {
                    distance = on.Length - distance - length;
                }
                // All three queues are reversed so their order follows the new direction; the
                // tracks in them stay the same.
                on.Reverse();
                behind.Reverse();
                ahead.Reverse();

                CurrentDirection = (CurrentDirection == Direction.Left) ? Direction.Right : Direction.Left;
                if (simulation.Console != null)
                {
                    simulation.Console.Write("Consist " + this.ID + " is reversed and is now travelling " + CurrentDirection.ToString() + ".");
                }
            }
            else
            {
                if (simulation.Console != null)
                {
                    simulation.Console.Write("Consist " + this.ID + " cannot be reversed because it's velocity is non-zero.", Severity.Low);
                }
            }
        }
        private double BrakeCurve(double distancetoObstacle, double TrackSpeed)
        { // distancetoObstacle shouldn't be able to go negative here.
            // Speed from which the train can stop within the given distance at BrakeDecel, v =
            // sqrt(2·a·d), capped at TrackSpeed; negative distances count as zero. Example: a =
            // 0.5 m/s² and d = 100 m give 10 m/s.
            double speed = Math.Min(Math.Sqrt(2 * BrakeDecel * (distancetoObstacle < 0 ? 0 : distancetoObstacle)), TrackSpeed);
            return speed;
        }

        private void FindNextRoute(Direction direction)
        {
            // Looks at the signal, facing the given direction, at the last queued track, or at the
            // front track when nothing is queued ahead. If it shows any of the three proceed
            // aspects and has a route attached, that route is assigned, which appends its tracks
            // to Ahead.
            if (ahead.Count > 0)
            {
                if (direction == Direction.Right)
                {
                    if (ahead.Peek(ahead.Count - 1).RightSignal != null)
                    {
                        if ((ahead.Peek(ahead.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed ||
                            ahead.Peek(ahead.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed ||
                            ahead.Peek(ahead.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.Proceed) &&
                            ahead.Peek(ahead.Count - 1).RightSignal.AttachedRoute != null)
                        {
                            ConsistRoute = ahead.Peek(ahead.Count - 1).RightSignal.AttachedRoute;
                        }
                    }
                }
                else
                {
                    if (ahead.Peek(ahead.Count - 1).LeftSignal != null)
                    {
                        if ((ahead.Peek(ahead.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed ||
                            ahead.Peek(ahead.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed ||
                            ahead.Peek(ahead.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.Proceed) &&
                            ahead.Peek(ahead.Count - 1).LeftSignal.AttachedRoute != null)
                        {
                            ConsistRoute = ahead.Peek(ahead.Count - 1).LeftSignal.AttachedRoute;
                        }
                    }
                }
            }
            else
            {
                if (direction == Direction.Right)
                {
                    if (on.Peek(on.Count - 1).RightSignal != null &&
                        (on.Peek(on.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed ||
                        on.Peek(on.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed ||
                        on.Peek(on.Count - 1).RightSignal.SignalAspect == Signal.VisualAspect.Proceed) &&
                        on.Peek(on.Count - 1).RightSignal.AttachedRoute != null)
                    {
                        ConsistRoute = on.Peek(on.Count - 1).RightSignal.AttachedRoute;
                    }
                }
                else
                {
                    if (on.Peek(on.Count - 1).LeftSignal != null)
                    {
                        if (on.Peek(on.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.TurnedUpProceed ||
                            on.Peek(on.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.TurnedDownProceed ||
                            on.Peek(on.Count - 1).LeftSignal.SignalAspect == Signal.VisualAspect.Proceed)
                        {
                            if (on.Peek(on.Count - 1).LeftSignal.AttachedRoute != null)
                            {
                                ConsistRoute = on.Peek(on.Count - 1).LeftSignal.AttachedRoute;
                            }
                        }
                    }
                }
            }
        }

		private void CheckForSignal(Signal signal, ref int speed, ref bool found)
		{
			// A signal always ends the search: a proceed signal reports its target speed, any
			// other aspect reports 0.
			if (signal.IsProceed)
			{
				speed = signal.TargetSpeed;
			}
			else
			{
				speed = 0;
			}
			found = true ;
		}

		private void CheckForSection(Section section, ref int speed, ref bool found)
		{
			// Without a section nothing changes and the search goes on; with one, its maximum
			// speed is reported and the search ends.
			if (section != null)
			{
				speed = section.MaxSpeed;
				found = true ;
			}
		}
		private void CheckSignalsAndSections(Track track, ref int speed, ref bool found, ref double distanceToSignal, ref double tempSignalVisibility)
		{
			// Checks the signal or section facing the current direction at this track. A signal
			// also reports its VisibleAt distance; a track without one reports 2000 as the sight
			// distance, whether or not a section was found.
			if (CurrentDirection == Direction.Right)
			{
				if (track.RightSignal != null)
				{
					CheckForSignal(track.RightSignal, ref speed, ref found);
                    tempSignalVisibility = track.RightSignal.VisibleAt;
				}
				else
				{
					CheckForSection(track.sectionRight, ref speed, ref found);
                    tempSignalVisibility = 2000;
				}
			}
			else
			{
				if (track.LeftSignal != null)
				{
					CheckForSignal(track.LeftSignal, ref speed, ref found);
                    tempSignalVisibility = track.LeftSignal.VisibleAt;
				}
				else
				{
					CheckForSection(track.sectionLeft, ref speed, ref found);
                    tempSignalVisibility = 2000;
				}
			}
			// The whole track length is added even when the search ended here, so the total runs
			// to the far end of that track.
			distanceToSignal += track.Length;
		}
        private void CheckSignalsAndSections(Track track, ref int speed, ref bool found, ref double distanceToSignal)
        {
            // Same search as the overload above, without the sight distance output.
            if (CurrentDirection == Direction.Right)
            {
                if (track.RightSignal != null)
                {
                    CheckForSignal(track.RightSignal, ref speed, ref found);
                }
                else
                {
                    CheckForSection(track.sectionRight, ref speed, ref found);
                }
            }
            else
            {
                if (track.LeftSignal != null)
                {
                    CheckForSignal(track.LeftSignal, ref speed, ref found);
                }
                else
                {
                    CheckForSection(track.sectionLeft, ref speed, ref found);
                }
            }
            distanceToSignal += track.Length;
        }

		private int NextSignalSpeed(ref double tempTargetDistance, ref double tempSignalVisibility)
		{
			// Checks the front track and then each queued track ahead until a signal or section
			// reports a speed, summing lengths to the far end of the track where it was found. The
			// speed stays -1 when nothing is found.
			tempTargetDistance = 0.0D;
			bool found = false;
			int speed = -1;
			Track t = On.Last;
			CheckSignalsAndSections(t, ref speed, ref found, ref tempTargetDistance, ref tempSignalVisibility);
			for (int x = 0; found == false && this.ahead.Count > x; x++)
			{
				t = this.ahead.Peek(x);
				CheckSignalsAndSections(t, ref speed, ref found, ref tempTargetDistance, ref tempSignalVisibility);
			}
			// The sum began with the whole front track; subtracting the part the front has already
			// passed leaves the distance from the front. Example: a 200 m front track with 50 m
			// still ahead of the front removes 150 m.
			tempTargetDistance -= (On.Last.Length - (On.Length - (Distance + Length)));
			return speed;
		}
        private int NextSignalSpeed(ref double distanceToSignal)
        {
            // Identical to the overload above except that no sight distance is reported;
            // SignalSpeedAhead and SignalDistanceAhead use it.
            distanceToSignal = 0.0D;
            bool found = false;
            int speed = -1;
            Track t = On.Last;
            CheckSignalsAndSections(t, ref speed, ref found, ref distanceToSignal);
            for (int x = 0; found == false && this.ahead.Count > x; x++)
            {
                t = this.ahead.Peek(x);
                CheckSignalsAndSections(t, ref speed, ref found, ref distanceToSignal);
            }
            distanceToSignal -= (On.Last.Length - (On.Length - (Distance + Length)));
            return speed;
        }
        private int LowestUnderTrain()
        {
            Track t;
            // Minimum MaxSpeed over every track under the train, in the tracks' km/h (ComputeSpeed
            // divides it by 3.6); Int32.MaxValue when On is empty.
            int speed = Int32.MaxValue;
            for (int x = 0; x < On.Count; x++)
            {
                t = On.Peek(x);
                if (t.MaxSpeed < speed)
                {
                    speed = t.MaxSpeed;
                }
            }
            return speed;
        }

        public bool Update(DateTime currentSimTime)
        {

            // The first call only sets the clock, so the first Interval is zero instead of the
            // whole time since DateTime.MinValue.
            if (LastUpdate == DateTime.MinValue)
            {
                LastUpdate = currentSimTime;
            }
            bool update = true;
            // The train is held while a dwell or defect timeout runs or the platform departure
            // time is still ahead. LastUpdate still advances at the end of the call, so held time
            // is never added to the next Interval and the train does not jump forward when
            // released.
            if (TimeOut > currentSimTime)
            {
                update = false;
            }

            if (signalAheadOfPlatform != null && waitForSignalAheadOfPlatform)
            {
                if (signalAheadOfPlatform.IsStop == true && StationDepartTime > currentSimTime)
                {
                    update = false;
                }
            }
            if (StationDepartTime > currentSimTime)
            {
                update = false;
            }
            if (update == true)
            {
                // A proceed aspect at the signal remembered from the platform ends the wait for
                // it; the reference itself is dropped on every pass that moves the train.
                if (signalAheadOfPlatform != null && signalAheadOfPlatform.IsProceed == true)
                {
                    waitForSignalAheadOfPlatform = false;
                }
                signalAheadOfPlatform = null;
                // Ahead is rebuilt from scratch on each moving pass, starting from the section
                // that leaves the front track in the current direction, so route tracks appended
                // earlier do not pile up.
                Ahead.Flush();

                Track trackAt = On.Last;


                Section firstSection = trackAt.Section(CurrentDirection);

                // Without a section starting here, a front track inside a block section queues the
                // block tracks beyond it in travel order and then the block's end track; a front
                // track in neither queues nothing at this step.
                if (firstSection == null)
                {
                    if (trackAt.IsBlockSection == true)
                    {
                        // IndexOf locates the front track so that only the block tracks still
                        // ahead of it are queued; travelling left the index counts down.
                        int indexOfThisTrack = trackAt.BlockSection.Tracks.IndexOf(trackAt);
                        Section section = trackAt.BlockSection;
                        if (CurrentDirection == Direction.Right)
                        {
                            for (int x = indexOfThisTrack + 1; x < section.Tracks.Count; x++)
                            {
                                Ahead.Enqueue(section.Tracks[x]);
                            }
                            Ahead.Enqueue(section.Right);
                        }
                        else
                        {
                            for (int x = indexOfThisTrack - 1; x >= 0; x--)
                            {
                                Ahead.Enqueue(section.Tracks[x]);
                            }
                            Ahead.Enqueue(section.Left);
                        }
                    }
                }
                else
                {
                    // With a section starting at the front track, all of its tracks are queued in
                    // travel order and then its end track.
                    if (CurrentDirection == Direction.Right)
                    {
                        for (int x = 0; x < firstSection.Tracks.Count; x++)
                        {
                            Ahead.Enqueue(firstSection.Tracks[x]);
                        }
                        Ahead.Enqueue(firstSection.Right);
                    }
                    else
                    {
                        for (int x = firstSection.Tracks.Count - 1; x >= 0; x--)
                        {
                            Ahead.Enqueue(firstSection.Tracks[x]);
                        }
                        Ahead.Enqueue(firstSection.Left);
                    }
                }
                // From the last queued track, or the front track when nothing was queued, the Next
                // links in the current direction are followed to their end and every track reached
                // is appended.
                trackAt = (ahead.Count > 0) ? ahead.Last : on.Last;

                while (trackAt.HasNext(CurrentDirection) == true)
                {
                    trackAt = trackAt.Next(CurrentDirection);
                    ahead.Enqueue(trackAt);
                }

                // A combined view of On followed by Ahead; the scan starts at index On.Count - 1,
                // the front track, so tracks wholly behind the front are skipped.
                ConsistQueue allTheTrackThereIs = new ConsistQueue();
                allTheTrackThereIs.Enqueue(On);
                allTheTrackThereIs.Enqueue(Ahead);
                for (int y = On.Count - 1; y < allTheTrackThereIs.Count; y++)
                {
                    Track plotTrack;
                    plotTrack = allTheTrackThereIs[y];
                    if (plotTrack.HasPlatform)
                    {

                        // Only a station with an unvisited stop in PlatformStops gets a marker,
                        // and only the first such station found ahead is handled on this pass.
                        if (StopsAtThisStation(plotTrack.Platform.Station))
                        {
                            Track nextTrack = null;
                            // The loop walks forward while the next track belongs to the same
                            // platform, leaving lastTrackOfPlatform on the platform's final track;
                            // at the end of the combined queue nextTrack is null and the walk
                            // stops there.
                            Track lastTrackOfPlatform = trackAt;


                            // Look for the last track of this platformitem
                            do
                            {
                                if (y < allTheTrackThereIs.Count - 1)
                                {
                                    lastTrackOfPlatform = allTheTrackThereIs[y];
                                    nextTrack = allTheTrackThereIs[++y];
                                }
                                else
                                {
                                    lastTrackOfPlatform = allTheTrackThereIs[y];
                                    nextTrack = null;
                                }
                            } while (nextTrack != null && nextTrack.Platform == plotTrack.Platform);

                            // Signal clearances come from the platform of the first and of the
                            // last track, and the usable length from the first track only.
                            // Example: a 200 m first track with clearances of 10 and 20 gives a
                            // usable length of 170 m.
                            int leftDistance = plotTrack.Platform.DistanceSignalLeft;
                            int rightDistance = lastTrackOfPlatform.Platform.DistanceSignalRight;
                            int totalPlatformLength = plotTrack.Length - leftDistance - rightDistance;

                            // Middle stops: travelling right, the marker goes 170 + 10 = 180 m
                            // into the last platform track in the example above; travelling left,
                            // a train no longer than the usable length gets a marker at its own
                            // length plus the right clearance on the first track, a longer one at
                            // the usable length plus the right clearance on the last track.
                            if (plotTrack.Platform.PreferredStop == PreferredPlatformStop.Middle)
                            {
                                if (CurrentDirection == Direction.Right)
                                {
                                    AddPlatformMarker(lastTrackOfPlatform, totalPlatformLength + leftDistance, plotTrack.Platform);
                                }
                                else
                                {
                                    if (Length <= totalPlatformLength)
                                    {
                                        AddPlatformMarker(plotTrack, Length + rightDistance, plotTrack.Platform);
                                    }
                                    else
                                    {
                                        AddPlatformMarker(lastTrackOfPlatform, totalPlatformLength + rightDistance, lastTrackOfPlatform.Platform);
                                    }

                                }
                            }
                            else if (plotTrack.Platform.PreferredStop == PreferredPlatformStop.Left)
                            {
                                // Left-preferred stops mirror this with the left clearance
                                // throughout; any other preference adds no marker.
                                // AddPlatformMarker ignores a platform that already has one, so
                                // repeated passes do not pile up markers.
                                if (CurrentDirection == Direction.Left)
                                {
                                    AddPlatformMarker(lastTrackOfPlatform, totalPlatformLength + leftDistance, lastTrackOfPlatform.Platform);
                                }
                                else
                                {
                                    if (Length <= totalPlatformLength)
                                    {
                                        AddPlatformMarker(plotTrack, Length + leftDistance, plotTrack.Platform);
                                    }
                                    else
                                    {
                                        AddPlatformMarker(lastTrackOfPlatform, totalPlatformLength + leftDistance, lastTrackOfPlatform.Platform);
                                    }
                                }
                            }
                            // Stops the scan after the first station served, so a later station
                            // gets its marker on a later pass.
                            break;
                        }
                    }
                }

                // Reading DriverDistance also rebuilds the speed profile that ComputeSpeed uses
                // below, so it has to come first.
                DriverSees ds = DriverDistance;
                double distToObstacle = double.MaxValue;

                if (ds.obj != null)
                {
                    if (ds.obj is Signal)
                    {
                        DriverSeesSignal(ds.obj as Signal);
                    }

                    if (ds.obj is Consist)
                    {
                        DriverSeesConsist(ds.obj as Consist);
                    }
                    // A clear signal yields double.MaxValue here, so only a restricting object
                    // within 0.1 m of a standing train marks it as stopped behind a train.
                    distToObstacle = DriverCalculatesTargetDistance(ds);
                    if (Math.Abs(distToObstacle) < 0.1d && Speed == 0.0D && StoppedForTrain == false)
                    {
                        StoppedForTrain = true;
                    }
                    // The nearest object returned is a signal, an occupied track or a marker, so
                    // this clears the flag when a marker is nearest.
                    if ((ds.obj is Track) == false && (ds.obj is Consist) == false && (ds.obj is Signal) == false)
                    {
                        StoppedForTrain = false;
                    }
                    // A reversal marker reverses the train once it stands within 0.1 m of it,
                    // tells the schedule the reversal is done and removes the marker so that it
                    // cannot fire again.
                    if (ds.obj is MovementMarker)
                    {
                        MovementMarker mk = (MovementMarker)ds.obj;
                        if (mk.reason == MovementMarkerReason.Reversal)
                        {
                            if (Math.Abs(distToObstacle) < 0.1d && Speed == 0.0D)
                            {
                                InitiateReversal();
                                simulation.schedule.MarkReversalStale(this.ID, mk.track.Description);
                                markers.Remove(mk);
                                DriverLooking = true;
                            }
                        }
                    }
                }
                else
                {
                    StoppedForTrain = false;
                }
                double nextSignalDist = 0;
                // Finds the first signal or section start from the front track onward, with its
                // distance, then refreshes what the driver perceives from it.
                object nextSignal = NextSignalAheadOfTrain(ref nextSignalDist);
                ObservedSignalDistanceIncVisibility = nextSignalDist.ToString("0.0") + "m";
                CurrentDistancePerceived = nextSignalDist;
                if (nextSignal != null)
                {
                    if (nextSignal is Signal)
                    {
                        Signal s = nextSignal as Signal;
                        // The reading is refreshed when a different signal comes up, when the held
                        // signal speed exceeds what this signal now allows, or when the signal is
                        // nearer than both its own sighting distance and the visibility of the
                        // front track's group. Otherwise the earlier reading stands.
                        if (s != CurrentSignalPerceived)
                        {
                            CurrentSignalPerceived = s;
                            // The target speed is converted to m/s and forced to 0 when the signal
                            // leads towards a non-empty destination other than the train's, unless
                            // the train has been told to continue that way; a non-proceed aspect
                            // gives 0 as well.
                            double targetSpeed = CurrentSignalPerceived.TargetSpeed / 3.6;
                            if (TrainContinuesInWrongDirection == false)
                            {
                                if (CurrentSignalPerceived.HeadedTowards != null && CurrentSignalPerceived.HeadedTowards.Length > 0 && HeadedTowards != CurrentSignalPerceived.HeadedTowards)
                                {
                                    targetSpeed = 0;
                                }
                            }
                            CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? targetSpeed : 0;
                            ObservedSignalIncVisibility = s.Description + " showing " + CurrentTargetSpeedPerceived.ToString() + " km/h";
                        }
                        else if (currentSignalSpeed > (CurrentSignalPerceived.IsProceed ? CurrentSignalPerceived.TargetSpeed / 3.6 : 0))
                        { // In theory this means that we've arrived at colour light signal post. Works because all signals are reevaluated whenever their section/track is changed.
                            CurrentSignalPerceived = s;
                            double targetSpeed = CurrentSignalPerceived.TargetSpeed / 3.6;
                            if (TrainContinuesInWrongDirection == false)
                            {
                                if (CurrentSignalPerceived.HeadedTowards != null && CurrentSignalPerceived.HeadedTowards.Length > 0 && HeadedTowards != CurrentSignalPerceived.HeadedTowards)
                                {
                                    targetSpeed = 0;
                                }
                            }
                            CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? targetSpeed : 0;
                            ObservedSignalIncVisibility = s.Description + " showing " + CurrentTargetSpeedPerceived.ToString() + " km/h";
                        }
                        else if (nextSignalDist < Math.Min(CurrentSignalPerceived.VisibleAt, this.On.Last.VisibilityGroup.Visibility))
                        { // Either the visibility to reading the aspect is exceeded or the value to reading the signal is far away.
                            CurrentSignalPerceived = s;
                            double targetSpeed = CurrentSignalPerceived.TargetSpeed / 3.6;
                            if (TrainContinuesInWrongDirection == false)
                            {
                                if (CurrentSignalPerceived.HeadedTowards != null && CurrentSignalPerceived.HeadedTowards.Length > 0 && HeadedTowards != CurrentSignalPerceived.HeadedTowards)
                                {
                                    targetSpeed = 0;
                                }
                            }
                            CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? targetSpeed : 0;
                            ObservedSignalIncVisibility = s.Description + " showing " + CurrentTargetSpeedPerceived.ToString() + " km/h";
                        }
                    }
                    else
                    {
                        ObservedSignalIncVisibility = "-- none -- ";
                    }
                    if (nextSignal is Track)
                    {
                        // The section is the one leaving this track in the current direction, or
                        // its block section; the section's next track after this one decides the
                        // reading: occupied gives 0, free gives the section's maximum speed.
                        Track t = nextSignal as Track;
                        Section s;
                        if (CurrentDirection == Direction.Left)
                        {
                            if (t.IsBlockSection == false)
                            {
                                s = t.sectionLeft;
                            }
                            else
                            {
                                s = t.BlockSection;
                            }
                        }
                        else
                        {
                            if (t.IsBlockSection == false)
                            {
                                s = t.sectionRight;
                            }
                            else
                            {
                                s = t.BlockSection;
                            }
                        }
                        Track n = s.NextTrack(t, CurrentDirection);
                        // The same three refresh triggers as for signals apply, except that only
                        // the visibility of the front track's group bounds the sighting.
                        if (t != CurrentSectionPerceived)
                        {
                            CurrentSectionPerceived = t;
                            ObservedBlockSectionIncVisibility = t.Description + " block signal showing " + (n.Occupied ? "0" :(s.MaxSpeed).ToString()) + " km/h";
                            CurrentTargetSpeedPerceived = n.Occupied ? 0 : (s.MaxSpeed) / 3.6;
                        }
                        else if (currentSignalSpeed > ( n.Occupied ? 0 : (s.MaxSpeed) / 3.6))
                        {
                            CurrentSectionPerceived = t;
                            ObservedBlockSectionIncVisibility = t.Description + " block signal showing " + (n.Occupied ? "0" : (s.MaxSpeed).ToString()) + " km/h";
                            CurrentTargetSpeedPerceived = n.Occupied ? 0 : (s.MaxSpeed) / 3.6;
                        }
                        else if (nextSignalDist < this.On.Last.VisibilityGroup.Visibility)
                        {
                            CurrentSectionPerceived = t;
                            ObservedBlockSectionIncVisibility = t.Description + " block signal showing " + (n.Occupied ? "0" :(s.MaxSpeed).ToString()) + " km/h";
                            CurrentTargetSpeedPerceived = n.Occupied ? 0 : (s.MaxSpeed) / 3.6;
                        }
                    }
                    else
                    {
                        ObservedBlockSectionIncVisibility = "-- none -- ";
                    }
                }

                if (On.Count > 0)
                {
                    // Interval is the simulated seconds since the last call. Example: 500 ms
                    // between calls gives 0.5, which ComputeSpeed and the distance step below both
                    // use.
                    TimeSpan timeSpan = TimeSpan.FromTicks(currentSimTime.Ticks - LastUpdate.Ticks);
                    Interval = timeSpan.TotalSeconds;
                    ComputeSpeed();

                    // Is the train stopping and no one has been called?
                    bool callStoppedPrognosis = true;
                    // A long-stop call is scheduled only for a train standing at a stop, not
                    // already waiting for such a call, and not a passenger train still within its
                    // platform dwell.
                    if (Speed > 0)
                        callStoppedPrognosis = false;
                    if (NextSignalIsSTOP() == false)
                        callStoppedPrognosis = false;
                    if (WaitingToCallAboutBeingStopped)
                        callStoppedPrognosis = false;
                    if (physics.IsPassengerTrain == true && On.Last.HasPlatform == true && StationDepartTime > simulation.timer.Now)
                    {
                        callStoppedPrognosis = false;
                    }
                    if (callStoppedPrognosis == true)
                    {
                        WaitingToCallAboutBeingStopped = true;
                        TimeAtWhichTrainStopped = simulation.timer.Now;
                        // The driver's patience depends on the train: passenger trains call after
                        // 120 to 240 s at a platform or 300 to 480 s elsewhere, other trains after
                        // 1200 to 1800 s at a platform or 240 to 600 s elsewhere, each drawn from
                        // the simulation's random provider.
                        if (Physics.IsPassengerTrain == true)
                        {
                            if (On.Last.HasPlatform == true)
                            {
                                TimeToCallAboutBeingStopped = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(MINSTATIONDWELLINGTIMEAT100, 240));
                            }
                            else
                            {
                                TimeToCallAboutBeingStopped = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(300, MAXSTATIONDWELLINGTIMEAT100));
                            }
                        }
                        else
                        {
                            if (On.Last.HasPlatform == true)
                            {
                                TimeToCallAboutBeingStopped = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(1200, 1800));
                            }
                            else
                            {
                                TimeToCallAboutBeingStopped = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(240, 600));
                            }
                        }
                    }
                    else
                    {
                        // if next signal isn't stop, then the train can't be waiting to call about stopped for an extended amount of time
                        if (NextSignalIsSTOP() == false)
                        {
                            WaitingToCallAboutBeingStopped = false;
                            TimeToCallAboutBeingStopped = DateTime.MaxValue;
                        }
                    }
                    // A train standing at a signal that leads to another destination calls once
                    // the retry time has passed and no such call is open; placing the call parks
                    // the retry time until the answer comes.
                    if (Speed == 0)
                    {
                        if (TrainContinuesInWrongDirection == false)
                        {
                            if (NextSignalLeadsToWrongExit() == true)
                            {
                                if (CallingAboutSignalWrongExit == false)
                                {
                                    if (TimeToCallAboutBeingStoppedforWrongSignalDirection < simulation.timer.Now)
                                    {
                                        CallingAboutSignalWrongExit = true;
                                        CallInForWrongDirectionAtSignal(); // Only call in one time
                                    }
                                }
                            }
                        }
                    }

                    // The rear advances by speed times interval. Example: 20 m/s over 0.5 s moves
                    // it 10 m further into On.
                    Distance += Speed * Interval;
                    Track t2 = on.Peek();
                     
                    // Queues shift only when the train extends past the end of its rearmost track.
                    if (t2.Length < Distance + this.length)
                    {
                        // While the front has run past the end of On and tracks remain ahead, the
                        // next track moves from Ahead into On. Example: On.Length 300, Distance
                        // 215, Length 100 put the front 15 m past the end, so one more track is
                        // taken.
                        while (Distance - on.Length + Length > 0 && ahead.Count > 0)
                        {
                            Track t = ahead.Peek();
                            if (t != null)
                            {
                                // The signal at the end of the current front track is the one
                                // being passed; its aspect sets the held signal speed and whether
                                // the driver runs on sight.
                                Signal s = On.Last.Signal(CurrentDirection);

                                if (s != null)
                                {

                                    if (s.IsProceed == true)
                                    {
                                        // A turned-down proceed aspect holds the train to 30 km/h
                                        // and puts the driver on sight; other proceed aspects use
                                        // the signal's target speed, and an engineering train
                                        // stays on sight when the track being entered starts a
                                        // section.
                                        if (s.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
                                        {
                                            CurrentSignalSpeed = 30.0 / 3.6;
                                            RunningOnSight = true;
                                        }
                                        else
                                        {
                                            CurrentSignalSpeed = s.TargetSpeed / 3.6;
                                            if (IsEngineeringTrain == true && t.Section(CurrentDirection) != null)
                                            {
                                                RunningOnSight = true;
                                            }
                                            else
                                            {
                                                RunningOnSight = false;
                                            }
                                        }
                                    }
                                    On.Last.SetNext(null, CurrentDirection);
                                }
                                // A section leaving the rearmost track then replaces the held
                                // speed with its maximum, and a profile speed for the entering
                                // track above profile[0] replaces it again; the last assignment
                                // wins.
                                Section frontSection = On.First.Section(CurrentDirection);
								if (frontSection != null)
								{
									CurrentSignalSpeed = frontSection.MaxSpeed / 3.6;
								}
								if (profile.Track(ahead.Peek()) > profile[0].Speed)
                                {
                                    CurrentSignalSpeed = profile.Track(ahead.Peek()) / 3.6;
                                }
                                // The entering track is marked occupied before it moves into On,
                                // so collision checks by other trains see it from now on.
                                ahead.Peek().Occupy(); 

                                on.Enqueue(ahead.Dequeue());
                            }
                        }
                        // Tracks the rear has fully left are then released: deoccupied, set to
                        // Neutral when no route uses them, and moved to Behind, while the last
                        // track in On always stays.
                        while (Distance > on.Peek().Length)
                        {
                            Track t = on.Peek();
                            t.Deoccupy(); // System done with track!
                            if (t.RouteCount == 0)
                            {
                                t.direction = RenviRen.Direction.Neutral;
                            }
                            // Distance is reduced only while moving, so it stays measured from the
                            // start of the new rearmost track. Example: Distance 215 past a 200 m
                            // rear track leaves 15.
                            if (speed > 0)
                            {
                                Distance -= on.Peek().Length;
                            }
                            if (on.Count > 1)
                            {
                                behind.Enqueue(on.Dequeue());
                            }
                        }
                    }
                    // A train down to one spawn-point track and travelling against that point's
                    // spawn direction has left the area: it is marked to die, the
                    // exiting-right-track salary update is recorded when the track's destination
                    // for this direction matches the train's, and the neighbour calls in when it
                    // left on a wrong line without active wrong-line working.
                    if (on.Count == 1)
                    {
                        if (on.First.TrackType == Track.Type.SpawnPoint)
                        {
                            if (DirectionEquals(On.First.SpawnDirection, CurrentDirection) == false)
                            {
                                readyToDie = true;
                                if (direction == Direction.Left)
                                {
                                    if (on.Last.HeadedTowardsLeft == headedTowards)
                                    {
                                        simulation.salary.Update(UI.Salary.SalaryValues.TrainExitingRightTrack);
                                    }
                                }
                                else
                                {
                                    if (on.Last.HeadedTowardsRight == headedTowards)
                                    {
                                        simulation.salary.Update(UI.Salary.SalaryValues.TrainExitingRightTrack);
                                    }
                                }
                                if (on.First.IsWrongLine)
                                {
                                    if (on.First.WrongLineWorkingIsActive == false)
                                    {
                                        NeighbourCallsAboutUnexpectedWronglineTrain();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Updated on every call, whether or not the train moved.
            LastUpdate = currentSimTime;
            return readyToDie;
        }

		bool DirectionEquals(RenviRen.Direction direction, Direction CurrentDirection)
		{
			// True only when both are Left or both are Right; Neutral never matches.
			return (direction == RenviRen.Direction.Left && CurrentDirection == Direction.Left) || (direction == RenviRen.Direction.Right && CurrentDirection == Direction.Right);
		}
		bool StopsAtThisStation(string stationName)
		{
			// Visited stops are skipped, so a station already served does not get a new platform
			// marker.
			bool found = false;
			for (int x = 0; x < PlatformStops.Count; x++)
			{
				if (PlatformStops[x].Platform.Station == stationName)
				{
					if (PlatformStops[x].Visited == false)
					{
						found = true;
						break;
					}
				}
			}
			return found;
		}

		bool IsAtPlatform()
		{
			// True when the front track holds a platform marker for its own platform and the
			// train's position agrees with it within 5 m. Example: a 200 m track, Length 100 and
			// Distance 20 give 80; a marker at 120 gives 200 - 120 = 80, which matches.
			bool found = false;
			if (On.Last.HasPlatform)
			{
				foreach (MovementMarker mm in markers)
				{
					if (mm.reason == MovementMarkerReason.Platform)
					{
						if (mm.track == On.Last)
						{
							if (mm.platform == on.Last.Platform)
							{
								double mkDistance = on.Last.Length - Length - Distance;
								double mkPlatform = On.Last.Length - mm.distance;
								if (Math.Abs(mkDistance - mkPlatform) < 5.0)
								{
									found = true;
									break;
								}
							}
						}
					}
				}
			}
			return found;
		}


		void AddPlatformMarker(Track markerTrack, int distance, Platform platform)
		{
			MovementMarker m = new MovementMarker();
			m.track = markerTrack;
			m.distance = distance;
			m.platform = platform;
			m.reason = MovementMarkerReason.Platform;
			// One marker per platform is kept; a later request for the same platform, even at
			// another distance, is dropped.
			if (MarkerExists(m.platform) == false)
			{
				markers.Add(m);
			}
		}

		bool MarkerExists(Platform platform)
		{
			// Compares platforms by reference.
			bool found = false;
			foreach (MovementMarker mm in markers)
			{
				if (platform == mm.platform)
				{
					found = true;
					break;
				}
			}
			return found;
		}
		bool StopsAtPlatform(Platform platform)
		{
			// Like StopsAtThisStation but matched on the exact platform.
			bool found = false;
			for (int x = 0; x < PlatformStops.Count; x++)
			{
				if (PlatformStops[x].Platform == platform)
				{
					if (PlatformStops[x].Visited == false)
					{
						found = true;
						break;
					}
				}
			}
			return found;
		}
		void AddPlatformMarker(PlatformItem platformItem)
		{
			Platform item = platformItem.Platform;
		}

        bool NextSignalLeadsToWrongExit()
        {
            // True when the signal at the end of the front track, facing the current direction,
            // leads to a non-empty destination other than the train's; no signal or no destination
            // gives false.
            bool wrongExit = false;
            Signal signal = On.Last.Signal(CurrentDirection);
            if (signal != null)
            {
                if (signal.HeadedTowards != null && signal.HeadedTowards.Length > 0)
                {
                    wrongExit = (signal.HeadedTowards != this.HeadedTowards);
                }
            }
            return wrongExit;

        }
        object NextSignalAheadOfTrain(ref double Distance)
        {
            // The distance starts as the space ahead of the front on the front track; a result
            // there is reported at that distance. Each queued track looked at then adds its whole
            // length, including the one holding the result. Example: 50 m left on the front track
            // and a signal on the first 200 m track ahead give 250 m. Null when nothing is found.
            Distance = 0;
            Track t = on.Last;
            object sig = null;
            GetSignalOrSection(ref sig, t);
            Distance = (On.Length - this.Distance - Length);
            for (int i = 0; sig == null && ahead.Count > i; i++)
            {
                t = ahead.Peek(i);
                GetSignalOrSection(ref sig, t);
                Distance += t.Length;
            }
            return sig;
        }

        private void GetSignalOrSection(ref object sig, Track track)
        {
            // sig is only ever set, never cleared, so the caller's loop stops at the first track
            // that yields something. A signal wins over a section on the same track; a track in a
            // block section or starting a section is returned itself.
            if (CurrentDirection == Direction.Right)
            {
                if (track.RightSignal != null)
                {
                    sig = track.RightSignal;
                }
                else
                {
                    if (track.IsBlockSection == true || track.sectionRight != null)
                    {
                        sig = track;
                    }
                }
            }
            else
            {
                if (track.LeftSignal != null)
                {
                    sig = track.LeftSignal;
                }
                else
                {
                    if (track.IsBlockSection == true || track.sectionLeft != null)
                    {
                        sig = track;
                    }
                }
            }
        }

        bool NextSignalIsSTOP()
        {
            // Scans from the front track forward and decides at the first relevant track: one in a
            // section or block section by whether the section's next track is occupied, the
            // perceived section by its perceived speed, and a signal by its aspect, except that
            // the perceived signal decides by its perceived speed and is passed over when that
            // speed is not zero. Nothing relevant gives false.
            ConsistQueue allTheTrackThereIs = new ConsistQueue();
            allTheTrackThereIs.Enqueue(On);
            allTheTrackThereIs.Enqueue(Ahead);
            Track track = null;
            bool found = false;
            for (int i = On.IndexOf(On.Last); i < allTheTrackThereIs.Count; i++)
            {
                track = allTheTrackThereIs[i];
                Signal sig = track.Signal(CurrentDirection);
                Section sec = track.Section(CurrentDirection);
                if (sec == null)
                {
                    if (track.IsBlockSection == true)
                    {
                        sec = track.BlockSection;
                    }
                }
                if (sec != null)
                {
                    found = sec.NextTrack(track, CurrentDirection).Occupied;
                    break;
                }
                else if (CurrentSectionPerceived == track)
                {
                    found = (CurrentTargetSpeedPerceived == 0);
                    break;
                }
                else if (sig != null)
                {
                    if (CurrentSignalPerceived == sig)
                    {
                        if (this.CurrentTargetSpeedPerceived != 0)
                        {
                            continue;
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        found = sig.IsStop;
                        break;
                    }
                }
            }
            return found;
        }

        private void RemoveMarker(string ID, string track, MovementMarkerReason reason)
        {
            // Removes every marker on the named track with the given reason. For each, the first
            // unvisited stop at the marker's station becomes Visited, and the on-time salary
            // update is recorded when now is before both arrival plus 2 minutes and departure plus
            // 2 minutes. x advances only when nothing was removed, since RemoveAt shifts the next
            // marker into place.
            for (int x = 0; x < markers.Count; )
            {
                MovementMarker mk = markers[x];
                if (mk.track.Description == track && reason == mk.reason)
                {
                    foreach (PlatformItem platformItem in PlatformStops)
                    {
                        if ((platformItem.Platform.Station == mk.platform.Station) && platformItem.Visited == false)
                        {
                            DateTime now = simulation.timer.Now;
                            platformItem.Visited = true;
                            if (now < platformItem.Depart.AddMinutes(2))
                            {
                                if (now < platformItem.Arrive.AddMinutes(2))
                                {
                                    simulation.salary.Update(UI.Salary.SalaryValues.TrainStopsOnTime);
                                }
                            }
                            break;
                        }
                    }
                    markers.RemoveAt(x);
                }
                else
                {
                    x++;
                }
            }
        }
        private void SetTimeOut(int timeOutMilliseconds)
        {
            // Update skips the train until this time; the argument is in milliseconds.
            TimeOut = simulation.timer.Now.AddMilliseconds(timeOutMilliseconds);
        }
        private void AddMarker(RenviRen.TimeTable.TimeTableItem timeTableItem)
        {
        }

        private double MarkerDistance(Track track)
        {
            // The train length when the train fits on the track, otherwise -1.
            double dist = -1;
            if (Length < track.Length)
            {
                dist = Length;
            }
            return dist;
        }
        private bool MarkerExists(string track, MovementMarkerReason reason)
        {
            bool flag = false;
            // Matches by track description and reason, so any marker on a track with that
            // description counts.
            for (int x = 0; x < markers.Count; x++)
            {
                flag = (markers[x].track.Description == track) && (reason == markers[x].reason);
                if (flag)
                {
                    break;
                }
            }
            return flag;
        }

        double DriverCalculatesTargetDistance(DriverSees objAhead)
        {
            // A signal counts only when it shows none of the three proceed aspects or leads
            // towards a destination other than the train's; a clear signal, and any object of
            // another type, yield double.MaxValue. Consists, markers and tracks always count at
            // their observed distance.
            double distToSignal = double.MaxValue;

            if (objAhead.obj is Signal)
            {
                Signal s = objAhead.obj as Signal;
                if (s.SignalAspect != Signal.VisualAspect.TurnedDownProceed && s.SignalAspect != Signal.VisualAspect.Proceed && s.SignalAspect != Signal.VisualAspect.TurnedUpProceed)
                {
                    distToSignal = objAhead.distance;
                }
                if (s.HeadedTowards != null && s.HeadedTowards != this.HeadedTowards)
                {
                    distToSignal = objAhead.distance;
                }
            }
            if (objAhead.obj is Consist)
            {
                distToSignal = objAhead.distance;
            }
            if (objAhead.obj is MovementMarker)
            {
                distToSignal = objAhead.distance;
            }
            if (objAhead.obj is Track)
            {
                distToSignal = objAhead.distance;
            }

            return distToSignal;

        }

        public override string ToString()
        {
            return ID;
        }

        void CollisionDetection(ref DriverSees ds, Collision collisionReport)
        {
            // Measures from the front: the first term is how far the front is into the front
            // track, and distMeasure starts with what is left of it. Whole queued tracks are added
            // until the boundary's track is reached; a boundary on a track not queued ahead leaves
            // the sum over all of Ahead.
            double distanceIntoFirstBlockToBeginningOfConsist = on.Last.Length - (on.Length - Distance - Length);
            double dist = double.MaxValue;
            double distMeasure = 0;
            Consist consistAhead = null;

            foreach (CollisionItem ci in collisionReport.Boundaries)
            {
                if (CurrentDirection == Direction.Right)
                {
                    int indexOfCollision = 0;
                    distMeasure = on.Last.Length - distanceIntoFirstBlockToBeginningOfConsist;
                    while (indexOfCollision < ahead.Count)
                    {
                        if (ahead.Peek(indexOfCollision) != ci.track)
                        {
                            distMeasure += ahead.Peek(indexOfCollision).Length;
                        }
                        else
                        {
                            // Travelling right the boundary's X offset is added; travelling left
                            // the track length minus its Y offset.
                            distMeasure += ci.p.X;
                            break;
                        }
                        indexOfCollision++;
                    }
                }
                else
                {
                    int indexOfCollision = 0;
                    distMeasure = on.Last.Length - distanceIntoFirstBlockToBeginningOfConsist;
                    while (indexOfCollision < ahead.Count)
                    {
                        if (ahead.Peek(indexOfCollision) != ci.track)
                        {
                            distMeasure += ahead.Peek(indexOfCollision).Length;
                        }
                        else
                        {
                            distMeasure += ci.track.Length - ci.p.Y;
                            break;
                        }
                        indexOfCollision++;
                    }
                }
                if (distMeasure < dist)
                {
                    // The stored distance is distMeasure less the train length, and the consist at
                    // that boundary is kept. Example: 40 m left on the front track, one 100 m
                    // track and a boundary at X 30 give 170, stored as 70 for a 100 m train.
                    dist = distMeasure - Length;
                    consistAhead = ci.consist;
                }
            }
            if (consistAhead != null)
            {
                ds.distance = dist;
                ds.obj = consistAhead;
            }
        }
        bool SignalSeenAndRecorded(ref double currentVisibility, ref DriverSees signalObserved)
        {
            bool result = false;
            Signal s = signalObserved.obj as Signal;
            // Reads the signal as the driver would: 0 for any non-proceed aspect, 30 km/h for
            // turned-down proceed, the signal's target speed otherwise.
            int targetSpeed = s.IsProceed ?
                (s.SignalAspect == Signal.VisualAspect.TurnedDownProceed ? 30 : s.TargetSpeed) : 0;
            bool routeLeadsElsewhere = false;
            if (s.HeadedTowards != null)
            {
                routeLeadsElsewhere = (s.HeadedTowards.Length > 0) && (this.HeadedTowards != s.HeadedTowards);
            }
            // A stop, or a route to another destination while the train has not been told to
            // continue, caps visibility at the signal's distance so nothing beyond is seen, and
            // returns true to end the search. The profile entry is added in every case, so proceed
            // signals also shape the braking curve.
            if (targetSpeed == 0 || (routeLeadsElsewhere && TrainContinuesInWrongDirection == false))
            {
                if (currentVisibility > signalObserved.distance)
                {
                    currentVisibility = signalObserved.distance;
                }
                targetSpeed = 0;
                result = true;
            }
            profile.Add(signalObserved.distance, targetSpeed, s.Description, s);

            return result;
        }

        public DriverSees DriverDistance
        {
            get
            {
                // Rebuilds the profile from scratch with the current signal speed in km/h, then
                // looks in turn for a signal, a train, a platform marker, an occupied block and
                // track speed limits, each within the visibility left. The returned object is the
                // nearest of the signal, the occupied block track and the marker; a train found
                // ahead only enters the profile and shortens visibility.
                profile.Clear(this.CurrentSignalSpeed * 3.6);
                DriverSees signalObserved = new DriverSees();

                signalObserved.distance = -1;
                DriverSees autosignObserved = new DriverSees();
                autosignObserved.distance = -1;
                DriverSees collisionObserved = new DriverSees();
                collisionObserved.distance = -1;

                DriverSees platform = new DriverSees();
                platform.distance = -1;

                double visibility = CurrentVisibility;
                double totalProjection = 0;


                Track t;
                double sigDist;
                int history;
                double distanceToLast, realDistanceLeft;
                bool found;


                // Driver looks out for the signal

                totalProjection = 0;
                if (on.Count > 0)
                {
                    t = on.Last;

                    ConsistQueue allTheTrackThereIs = new ConsistQueue();
                    allTheTrackThereIs.Enqueue(on);
                    allTheTrackThereIs.Enqueue(ahead);
                    ConsistQueue TracksToExamineForSignal = allTheTrackThereIs;

                    sigDist = 0;
                    history = allTheTrackThereIs.IndexOf(on.Last);

                    // Space between the front and the end of the front track.
                    realDistanceLeft = on.Length - distance - this.Length;

                    found = false;



                    // A signal at the end of the front track is read first, at that remaining
                    // distance, without a visibility check.
                    if (On.Last.Signal(CurrentDirection) != null)
                    {
                        signalObserved.obj = On.Last.Signal(CurrentDirection);
                        signalObserved.distance = realDistanceLeft;

                        found = SignalSeenAndRecorded(ref visibility, ref signalObserved);
                    }


          
                    if (found == false)
                    {
                        // Then each track ahead is checked while its far end lies within
                        // visibility; proceed signals are recorded and the search goes on, and the
                        // first stop ends it.
                        history = On.Count;
                        sigDist = On.Length - Length - Distance;
                        while (TracksToExamineForSignal.Count > history)
                        {

                            t = TracksToExamineForSignal[history];
                            if ((t.Length + sigDist <= visibility) && t.Signal(CurrentDirection) != null)
                            {
                                signalObserved.obj = t.Signal(CurrentDirection);

                                signalObserved.distance = sigDist + t.Length;


                                if (SignalSeenAndRecorded(ref visibility, ref signalObserved) == true)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            history++;
                            sigDist += t.Length;
                        }
                    }
                }

                // Driver looks for the consist on train

                totalProjection = 0;
                if (On.Count > 0)
                {

                    Track tr = On.Peek(On.Count - 1);
                    totalProjection = On.Length - Distance - Length;
                    // Queued tracks are checked for occupation while they lie within visibility,
                    // and the first occupied one with collision boundaries gives the train ahead.
                    // A track reaching past visibility is still checked, then the search stops.
                    // When the front track's end is already out of sight, or nothing is queued,
                    // only the front track is checked.
                    if (visibility >= totalProjection && ahead.Count > 0)
                    {
                        double projection = totalProjection;
                        for (int x = 0; ahead.Count > x; x++)
                        {
                            Track u = ahead.Peek(x);
                            if (u.Length + projection <= visibility)
                            {
                                projection += u.Length;
                                if (u.Occupied)
                                {
                                    Collision cr = new Collision(u, simulation.consistList.Consists, this);
                                    if (cr.Boundaries.Count > 0)
                                    {
                                        CollisionDetection(ref collisionObserved, cr);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (u.Occupied)
                                {
                                    Collision cr = new Collision(u, simulation.consistList.Consists, this);
                                    if (cr.Boundaries.Count > 0)
                                    {
                                        CollisionDetection(ref collisionObserved, cr);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (tr.Occupied)
                        {
                            Collision cr = new Collision(tr, simulation.consistList.Consists, this);
                            if (cr.Boundaries.Count > 0)
                            {
                                CollisionDetection(ref collisionObserved, cr);
                            }
                        }
                    }
                }
                if (collisionObserved.distance > -1)
                {
                    // A train ahead becomes a zero-speed profile entry and caps visibility, so the
                    // marker and block searches below do not look past it.
                    profile.Add(collisionObserved.distance, 0, (collisionObserved.obj as Consist).ID);
                    if (visibility > collisionObserved.distance)
                    {
                        visibility = collisionObserved.distance;
                    }
                }
                // driver looks for marker on train

                totalProjection = 0;
                if (On.Count > 0)
                {
                    ConsistQueue allTheTrackThereIs = new ConsistQueue();
                    allTheTrackThereIs.Enqueue(on);
                    allTheTrackThereIs.Enqueue(ahead);
                    ConsistQueue TracksToExamineForSignal = allTheTrackThereIs;

                    history = 0;
                    totalProjection = 0;
                    distanceToLast = on.Length - distance - this.Length;

                    found = false;
                    if (MarkerExists(On.Last.Description, MovementMarkerReason.Platform))
                    {
                        MovementMarker mk = GetMarker(On.Last, MovementMarkerReason.Platform);

                        if (CurrentDirection == Direction.Right)
                        {
                            // A platform marker on the front track lies mk.distance from the
                            // track's start. Example: 80 m left on a 200 m track and a marker at
                            // 180 give 80 - 20 = 60 m ahead.
                            totalProjection = distanceToLast - (On.Last.Length - mk.distance);
                        }
                        else
                        {
                            totalProjection = distanceToLast - (On.Last.Length - mk.distance);
                        }
                        platform.distance = totalProjection;
                        platform.obj = mk;
                        found = true;

                    }
                    if (found == false)
                    {
                        history = On.Count;
                        totalProjection = On.Length - Length - Distance;

                        while (TracksToExamineForSignal.Count > history)
                        {
                            Track track = TracksToExamineForSignal[history];
                            // Further tracks are checked while they lie wholly within visibility;
                            // the first with a platform marker gives the distance to that track's
                            // start plus the marker's offset.
                            if ((track.Length + totalProjection <= visibility) && MarkerExists(track.Description, MovementMarkerReason.Platform))
                            {
                                MovementMarker mk = GetMarker(track, MovementMarkerReason.Platform);

                                if (CurrentDirection == Direction.Right)
                                {
                                    totalProjection += mk.distance;
                                }
                                else
                                {
                                    totalProjection += mk.distance;
                                }
                                platform.distance = totalProjection;
                                platform.obj = mk;
                                found = true;
                                break;
                            }
                            history++;
                            totalProjection += track.Length;
                        }
                    }
                }
                totalProjection = 0;
                if (On.Count > 0)
                {
                    Track tr = On.Peek(On.Count - 1);
                    totalProjection = On.Length - Distance - Length;

                    // The first queued track is read as a block signal when it or the front track
                    // lies in a block section: a free track adds a profile entry at the block's
                    // speed when it is itself a block track, and an occupied one becomes the
                    // obstacle with speed 0. Outside block sections nothing is recorded.
                    if ((visibility >= totalProjection) && (ahead.Count > 0))
                    {
                        autosignObserved.distance = totalProjection;
                        Track trackLooking = ahead.First;

                        if (!trackLooking.IsBlockSection && !On.Last.IsBlockSection)
                        {
                            autosignObserved.distance += trackLooking.Length;
                        }
                        else
                        {
                            Section section = (On.Last.IsBlockSection) ? On.Last.BlockSection : trackLooking.BlockSection;

                            if (trackLooking.Occupied == false)
                            {
                                if (trackLooking.IsBlockSection == true)
                                {
                                    profile.Add(autosignObserved.distance, section.MaxSpeed, section.Description, trackLooking);
                                }
                                autosignObserved.distance += trackLooking.Length;
                            }
                            else
                            {
                                autosignObserved.obj = trackLooking;
                                profile.Add(autosignObserved.distance, 0, section.Description, trackLooking);
                            }
                        }
                    }
                }
                // For each track from the front track on, the lowest track limit up to and
                // including the next track carrying a signal or starting a section is found; an
                // entry at that track's far end is added when the limit does not exceed the held
                // signal speed, otherwise acceleration is authorised.
                totalProjection = On.Length - Distance - Length;


                double autosignsProjectedTotal = totalProjection;

                ConsistQueue tracksOnAndAhead = new ConsistQueue();
                tracksOnAndAhead.Enqueue(On);
                tracksOnAndAhead.Enqueue(Ahead);

                for (int trackIndex = On.IndexOf(On.Last); trackIndex < tracksOnAndAhead.Count; trackIndex++)
                {
                    Track track;
                    track = tracksOnAndAhead[trackIndex];

                    double lowestSpeed = track.MaxSpeed / 3.6;


                    if (trackIndex > On.IndexOf(On.Last))
                    {
                        autosignsProjectedTotal += track.Length;
                    }
                    Signal s = null;
                    for (int aheadIndex = trackIndex; aheadIndex < tracksOnAndAhead.Count; aheadIndex++)
                    {
                        Track trackX = tracksOnAndAhead[aheadIndex];
                        if (trackX.MaxSpeed / 3.6 < lowestSpeed)
                        {
                            lowestSpeed = trackX.MaxSpeed / 3.6;
                        }
                        s = (CurrentDirection == Direction.Left) ? trackX.LeftSignal : trackX.RightSignal;
                        if (s != null)
                        {
                            if (s.IsProceed == false)
                            {
                                break;
                            }
                            break;
                        }

                        Section sec = (CurrentDirection == Direction.Left) ? trackX.sectionLeft : trackX.sectionRight;
                        if (sec != null)
                        {
                            Track lookingTo = (CurrentDirection == Direction.Left) ? sec.Tracks[sec.Tracks.Count - 1] : sec.Tracks[0];

                            if (lookingTo.Occupied)
                            {
                                break;
                            }
                            break;
                        }
                    }




                    if (lowestSpeed <= CurrentSignalSpeed)
                    {
                        profile.Add(autosignsProjectedTotal, lowestSpeed * 3.6, track.Description);
                    }
                    else
                    {
                        AccelAuthorized = true;
                    }
                }

                DriverSees objectAhead;

                objectAhead = new DriverSees();


                bool foundSig, foundMarker, foundCollision;


                // The nearest of the three wins, ties going to the signal, then the occupied
                // block, then the marker; the display strings are refreshed either way.
                foundSig = signalObserved.distance > -1;
                foundMarker = platform.distance > -1;
                foundCollision = autosignObserved.distance > -1 && autosignObserved.obj != null;

                double closestDistance = double.MaxValue;
                object foundObject = null;
                if (foundSig)
                {
                    if (signalObserved.distance < closestDistance)
                    {
                        foundObject = signalObserved.obj;
                        closestDistance = signalObserved.distance;
                    }
                    ObservedSignal = (signalObserved.obj as Signal).ToString() + " Distance: " + signalObserved.distance.ToString("N");
                    signalAhead = signalObserved.obj as Signal;
                }
                else
                {
                    ObservedSignal = "-- none --";
                    signalAhead = null;
                }
                if (foundCollision)
                {
                    if (autosignObserved.distance < closestDistance)
                    {
                        foundObject = autosignObserved.obj;
                        closestDistance = autosignObserved.distance;
                    }
                    ObservedBlockOccupation = (autosignObserved.obj as Track).ToString() + " Distance: " + autosignObserved.distance.ToString("N");
                }
                else
                {
                    ObservedBlockOccupation = "-- none --";
                }
                if (foundMarker)
                {
                    MovementMarker mk = (MovementMarker)platform.obj;
                    if (platform.distance < closestDistance)
                    {
                        foundObject = platform.obj;
                        closestDistance = platform.distance;
                        // A marker becomes a zero-speed entry only when it is the nearest object;
                        // its reason text, "Platform" for platform markers, is the name
                        // ComputeSpeed matches when the train stops.
                        profile.Add(closestDistance, 0, mk.reason.ToString()); // Registers the marker as a stop for processing the braking curve.
                    }
                    ObservedMarker = mk.reason.ToString() + " Distance: " + platform.distance.ToString("N");
                }
                else
                {
                    ObservedMarker = "-- none --";
                }
                objectAhead.distance = closestDistance;
                objectAhead.obj = foundObject;

                return objectAhead;

            }
        }

        private MovementMarker GetMarker(Track lookedAt, MovementMarkerReason movementMarkerReason)
        {
            // Returns a new, empty marker when none matches; both callers here check MarkerExists
            // first.
            MovementMarker result = new MovementMarker();
            for (int x = 0; x < markers.Count; x++)
            {
                if (markers[x].reason == movementMarkerReason && markers[x].track == lookedAt)
                {
                    result = markers[x];
                    break;
                }
            }

            return result;
        }

        internal void Kill()
        {
            // Unsubscribes from the timer and frees every track under the train; delegates compare
            // by target and method, so this new delegate removes the one added in the constructor.
            simulation.timer.OnTick -= new Common.Helpers.SimTimerTick(timer_OnTick);
            while (on.Count > 0)
            {
                on.First.Deoccupy();
                on.Dequeue();
            }
        }

        internal void SetSpeed()
        {
            // Entry speed at spawn: when the first track of the spawn section is free, the lower
            // of the train maximum and the spawn track limit; otherwise also the speed that can
            // still stop within the spawn track less the train length, and at most 40 km/h.
            // Example: BrakeDecel 0.5 on a 500 m track with a 100 m train gives sqrt(400) = 20
            // m/s, cut to 11.1 m/s.
            if ((this.SpawnTrack.Section(CurrentDirection) as Section).FirstTrack(CurrentDirection).Occupied == false)
            {
                Speed = Math.Min(MaxTechAllowed, SpawnTrack.MaxSpeed / 3.6);
            }
            else
            {
                Speed = Math.Min(Math.Min(Math.Min(MaxTechAllowed,
                    SpawnTrack.MaxSpeed / 3.6), Math.Sqrt(2 * BrakeDecel * (SpawnTrack.Length - Length))),
                    (40 / 3.6)

                    );
            }
        }

        internal void TriggerFullPowerLoss()
        {
            // Raises the flag and reports it on the console when one is present.
            FullPowerLoss = true;
            if (simulation.Console != null)
            {
                simulation.Console.Write("Train " + ID + " has suffered a full power loss due to defect.");
            }
        }

        internal void TriggerPartialPowerLoss()
        {
            PartialPowerLoss = true;
            if (simulation.Console != null)
            {
                simulation.Console.Write("Train " + ID + " has suffered a partial power loss due to defect.");
            }
        }

        internal void TriggerDefectiveEmergencyBrake()
        {
            // Raising the brake flag lets ComputeSpeed stop the train and, once stopped, pick the
            // brake defect call.
            DefectiveEmergencyBrake = true;
            EmergencyBrakeTriggered = true;
            if (simulation.Console != null)
            {
                simulation.Console.Write("Train " + ID + " has suffered an emergency brake application due to defect.");
            }
        }

        public Common.Helpers.LocalizationAgent Loc
        {
            get
            {
                return simulation.Loc;
            }
        }

        #region Calls in from train to dispatcher or signaller

        private void CallInForPowerAfterReturn()
        {
            // Every call below follows one pattern: mark the driver busy, build a conversation
            // whose macros fill the message text, attach a result handler and dial; most handlers
            // dial again on an Indeterminate result. This one reports the front track and asks the
            // dispatcher for power.
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainCallsInAsThereIsPowerAgain,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultTrainCallsInForPower);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultTrainCallsInForPower(CommConversation.CommResult result)
        {
            // Allow restores service: clearing the brake through the property also schedules the
            // delayed brake release, and the pantograph goes up. Deny sets a deadline 600 to 800 s
            // ahead for timer_OnTick to call again.
            if (result == CommConversation.CommResult.Allow)
            {
                DidRunInToEarthedCatenary = false;
                EmergencyBrakeTriggered = false;
                this.Physics.PantographIsUp = true;
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Deny)
            {
                TimeTargetTrainPower = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(600, 800));
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForPowerAfterReturn();
            }
        }


        private void CallInForWrongDirectionAtSignal()
        {
            DriverCommunication = true;
            // Parking the retry time at MaxValue keeps Update from placing a second call while
            // this one is open.
            TimeToCallAboutBeingStoppedforWrongSignalDirection = DateTime.MaxValue;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainStoppedAtSignalWrongDirection,
                ID, Loc.Get(70, "Signal") + " " + signalAhead.Description, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("SIGNAL", signalAhead.Description);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("DIRECTION", HeadedTowards);
            conversation.macros.Add("WRONGDIR", signalAhead.HeadedTowards);

            conversation.OnResult += new CommConversation.CommConversationResult(result_CallInForWrongDirectionAtSignal);
            simulation.commSystem.Connect(signalAhead.Description, CommSystem.Transceivers.Signal, conversation);
        }

        void result_CallInForWrongDirectionAtSignal(CommConversation.CommResult result)
        {
            // Proceed lets the train carry on towards the other destination, which also stops such
            // signals reading as stop; Wait retries after 240 to 360 s and Indeterminate after 10
            // to 30 s. The open-call guard is lowered whatever the result.
            if (result == CommConversation.CommResult.Proceed)
            {
                TrainContinuesInWrongDirection = true;
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Wait)
            {
                TimeToCallAboutBeingStoppedforWrongSignalDirection = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(240, 360));
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                TimeToCallAboutBeingStoppedforWrongSignalDirection = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(10, 30));
                DriverCommunication = false;
            }
            CallingAboutSignalWrongExit = false;
        }

        void CallInForWrongDirection()
        {
            // Reports the destination of the front track for the current direction as the wrong
            // one; ComputeSpeed places it once the train has stopped on a track leading elsewhere.
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainSendInWrongDirection, ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.macros.Add("DIRECTION", HeadedTowards);
            if (direction == Direction.Left)
            {
                conversation.macros.Add("WRONGDIR", on.Last.HeadedTowardsLeft);
            }
            else
            {
                conversation.macros.Add("WRONGDIR", on.Last.HeadedTowardsRight);
            }

            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCalledInForWrongDirection);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultCalledInForWrongDirection(CommConversation.CommResult result)
        {
            // Ack releases the brake and marks the train as continuing, so ComputeSpeed neither
            // brakes again nor records the penalty until the train reaches a track leading to its
            // own destination.
            if (result == CommConversation.CommResult.Ack)
            {
                EmergencyBrakeTriggered = false;
                DriverCommunication = false;
                TrainIsSendInWrongDirection = false;
                TrainContinuesInWrongDirection = true;
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForWrongDirection();
            }
        }

        private void CallInForStoppedLongTime()
        {
            string location = "";
            // Names the stop location: the signal ahead when not in a block section or on a spawn
            // point, otherwise the block section, otherwise the section leaving the front track.
            if (signalAhead != null && this.On.Last.IsBlockSection == false && On.Last.TrackType != Track.Type.SpawnPoint)
            {
                location = signalAhead.Description;
            }
            else if (On.Last.IsBlockSection == true)
            {
                location = On.Last.BlockSection.ShortDescription;
            }
            else if (On.Last.Section(CurrentDirection) != null)
            {
                location = On.Last.Section(CurrentDirection).ShortDescription;
            }
            if (location != null)
            {
                DriverCommunication = true;
                CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainWaitingAtSignal, ID, Loc.Get(70, " Signal") + " " + location, simulation);
                conversation.ID = ID;
                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("TRAIN", ID);
                conversation.macros.Add("SIGNAL", location);
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                TimeSpan span = simulation.timer.Now - TimeAtWhichTrainStopped;
                // Waiting time is sent in whole minutes, rounded. Example: 7 min 36 s sends 8.
                conversation.macros.Add("WAITINGTIME", Convert.ToString((int)Math.Round(span.TotalMinutes)));
                conversation.OnResult += new CommConversation.CommConversationResult(c_OnResult);
                simulation.commSystem.Connect(location, CommSystem.Transceivers.Signal, conversation);
            }
        }
        void c_OnResult(CommConversation.CommResult result)
        {
            // Ack parks both times at MaxValue; WaitingToCallAboutBeingStopped stays set, so no
            // new call is scheduled until the train moves or the next signal clears.
            if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForStoppedLongTime();
            }
            if (result == CommConversation.CommResult.Ack)
            {
                TimeAtWhichTrainStopped = DateTime.MaxValue;
                TimeToCallAboutBeingStopped = DateTime.MaxValue;
                DriverCommunication = false;
            }
        }

        private void CallInForLeaveCatenary()
        {
            // Placed by ComputeSpeed once the train has stopped after leaving catenary.
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterLeavingCatenary,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidLeaveCatenary);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultDidLeaveCatenary(CommConversation.CommResult result)
        {
            // Ack releases the brake with the pantograph down; AllowAlternative ends the game with
            // a severe message; any other result dials again.
            if (result == CommConversation.CommResult.Ack)
            {
                EmergencyBrakeTriggered = false;
                Physics.PantographIsUp = false;
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(017, "OK"),
                    simulation.Loc.Get(015, "You endangered the lives of several workers! You're FIRED!"));
            }
            else
            {
                CallInForLeaveCatenary();
            }
        }

        private void CallInForRunIntoEarthedCatenary()
        {
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainEmergencyCallOfDriverAfterEarthingIndicent,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoEarthedCatenary);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultDidRunIntoEarthedCatenary(CommConversation.CommResult result)
        {
            // Ack only lowers the pantograph and leaves the driver busy; ComputeSpeed later asks
            // for power once the front track is powered again. AllowAlternative ends the game.
            if (result == CommConversation.CommResult.Ack)
            {
                Physics.PantographIsUp = false;
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(017, "OK"),
                    simulation.Loc.Get(015, "You endangered the lives of several workers! You're FIRED!"));
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForRunIntoEarthedCatenary();
            }
        }
        private void CallInForRunIntoPossession()
        {
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainEmergencyCallOfDriver,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultDidRunIntoPossession);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultDidRunIntoPossession(CommConversation.CommResult result)
        {
            // Allow releases the brake and grants leave to run out of the possession;
            // AllowAlternative ends the game.
            if (result == CommConversation.CommResult.Allow)
            {
                EmergencyBrakeTriggered = false;
                DriverCommunication = false;
                DidRunInToPossession = false;
                MayProceedOutOfPossession = true;
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(017, "OK"),
                    simulation.Loc.Get(015, "You endangered the lives of several workers! You're FIRED!"));
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForRunIntoPossession();
            }
        }

        private void CallInForBrakeDefect()
        {
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainCallOfDriverBrakeDefect,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInFordefect);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultCallsInFordefect(CommConversation.CommResult result)
        {
            // Both answers keep the emergency brake applied; Ack raises the pantograph on trains
            // that need catenary and AllowAlternative lowers it.
            if (result == CommConversation.CommResult.Ack)
            {
                EmergencyBrakeTriggered = true;
                if (Physics.NeedsCatenary == true)
                {
                    this.Physics.PantographIsUp = true;
                }
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.AllowAlternative)
            {
                EmergencyBrakeTriggered = true;
                if (Physics.NeedsCatenary == true)
                {
                    this.Physics.PantographIsUp = false;
                }
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForBrakeDefect();
            }
        }

        private void CallInForDefectRepaired()
        {
            DriverCommunication = true;
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.TrainCallOfDriverBrakeDefectRepaired,
                ID, Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            conversation.ID = ID;
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("TRAIN", ID);
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("TRACK", on.Last.FriendlyName);
            conversation.OnResult += new CommConversation.CommConversationResult(c_OnResultCallsInForContinue);
            conversation.Call(simulation.TranslateTrackToPhone(on.Last), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultCallsInForContinue(CommConversation.CommResult result)
        {
            // Ack releases the brake, clears the defect and raises the pantograph where catenary
            // is needed.
            if (result == CommConversation.CommResult.Ack)
            {
                EmergencyBrakeTriggered = false;
                DefectiveEmergencyBrake = false;
                if (Physics.NeedsCatenary == true)
                {
                    this.Physics.PantographIsUp = true;
                }
                DriverCommunication = false;
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                CallInForDefectRepaired();
            }
        }

        public void NeighbourCallsAboutUnexpectedWronglineTrain()
        {
            // A conversation from the neighbour named after the front track's description, about
            // this train arriving on a wrong line; the train rides along as the tag, Ack ends the
            // game with a warning and Indeterminate dials again.
            string neighbour = simulation.NeighbourName(On.Last.Description);
            CommConversation conversation = new CommConversation(CommConversation.ConversationType.NeighbourComplainsTrainArrivingWrongLine,
                simulation.Loc.Get(0, "Dispatcher") + " " + Common.Helpers.StringHelper.TitleCase(neighbour), simulation.Loc.Get(0, "Dispatcher") + " " + Common.Helpers.StringHelper.TitleCase(neighbour), simulation);
            conversation.macros = new Dictionary<string, string>();
            conversation.macros.Add("THISBOX", simulation.ThisBox);
            conversation.macros.Add("NEIGHBOUR", neighbour);
            conversation.macros.Add("TRAIN", ID);
            conversation.Tag = this;
            conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(c_OnResultSenderTag);
            conversation.Call(Common.Helpers.StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
        }

        void c_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Ack)
            {
                simulation.EndWarning(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(017, "OK"), simulation.Loc.Get(21));
            }
            else if (result == CommConversation.CommResult.Indeterminate)
            {
                NeighbourCallsAboutUnexpectedWronglineTrain();
            }
        }


        #endregion

        void ComputeSpeed()
        {
            double distanceToNextObstacle;

            // Derives the permitted speed from the profile, then checks catenary, possession and
            // destination incidents, picks a driving mode and acceleration, steps the speed, and
            // handles platform stops and stop and start events. Update calls it after
            // DriverDistance has rebuilt the profile.
            ProfileItem lowestCurvedSpeed = new ProfileItem(1, 1, "");
            double lowestSpeed = Double.MaxValue;

            for (int x = 0; x < profile.Count - 1; x++)
            {
                // The entries of the perceived signal and section take the perceived speed, so a
                // signal that changed after it was read is only acted on once the reading is
                // refreshed; an active heavy sign stops heavy freight trains.
                if (profile[x + 1].Observed is Signal)
                {
                    Signal sig = profile[x + 1].Observed as Signal;
                    if (sig == CurrentSignalPerceived)
                    {
                        if (sig.HasHeavySign && Physics.HeavyFreight && sig.HeavySignActive == true)
                        {
                            profile[x + 1].Speed = 0;
                        }
                        else
                        {
                            profile[x + 1].Speed = this.CurrentTargetSpeedPerceived * 3.6;
                        }
                    }
                }
                if (profile[x + 1].Observed is Track)
                {
                    Track trk = profile[x + 1].Observed as Track;
                    if (trk == CurrentSectionPerceived)
                    {
                        profile[x + 1].Speed = this.CurrentTargetSpeedPerceived * 3.6;
                    }
                }
                // Where the speed drops from one entry to the next, the speed that still brakes to
                // the lower target 10 m short of it is sqrt(2·a·max(0, d − 10) + v²). Example: a =
                // 0.5, d = 210 m, target 0 gives sqrt(200) ≈ 14.1 m/s; a 40 km/h target gives
                // sqrt(200 + 123.5) ≈ 18.0 m/s. The lowest such speed and its entry are kept.
                if (profile[x].Speed > profile[x + 1].Speed)
                {
                    double target = profile[x + 1].Speed / 3.6;
                    double bufferDistance = STOPBUFFER;
                    distanceToNextObstacle = Math.Sqrt(
                        2 * BrakeDecel * ((profile[x + 1].Distance - bufferDistance < 0 ? 0 : profile[x + 1].Distance - bufferDistance) + (target * target) / (2 * BrakeDecel)));
                    if (distanceToNextObstacle < lowestSpeed)
                    {
                        lowestSpeed = distanceToNextObstacle;
                        lowestCurvedSpeed = profile[x + 1];
                    }
                }
            }
            // Every term is in m/s; track limits and profile speeds are km/h and are divided by
            // 3.6.
            double targetSpeed = Math.Min(
                Math.Min(
                Math.Min(LowestUnderTrain() / 3.6, MaxTechAllowed), // Don't exceed local speed limits and don't exceed vehicle maximum.
                lowestSpeed), // Don't exceed constraints from any signalling obstacles.
                profile[0].Speed / 3.6); // Don't exceed our authority to travel.

            Permitted = targetSpeed;

            // With a raised pantograph on a train that needs catenary, leaving catenary trips the
            // brake, lowers the pantograph and records an incident salary update. A front-only
            // pantograph checks the front track, otherwise both end tracks are checked.
            if (Physics.NeedsCatenary == true && Physics.PantographIsUp == true)
            {
                if (Physics.HasFrontPantoOnly)
                {
                    if (!on.Last.HasCatenary)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunAwayFromCatenary = true;
                        this.Physics.PantographIsUp = false;
						simulation.salary.Update(UI.Salary.SalaryValues.TrainCausedIncident);
                    }
                    else
                    {
                        if (DidRunAwayFromCatenary == true)
                        {
                            didRunAwayFromCatenary = false;
                        }
                    }
                }
                else
                {
                    if (!on.First.HasCatenary || !on.Last.HasCatenary)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunAwayFromCatenary = true;
                        this.Physics.PantographIsUp = false;
						simulation.salary.Update(UI.Salary.SalaryValues.TrainCausedIncident);
                    }
                    else
                    {
                        if (DidRunAwayFromCatenary == true)
                        {
                            didRunAwayFromCatenary = false;
                        }
                    }
                }
                // If the pantograph is still up, earthed catenary under it does the same and flags
                // the earthing incident.
                if (Physics.PantographIsUp)
                {
                    bool EarthedHit = false;
                    if (Physics.HasFrontPantoOnly)
                    {
                        if (on.Last.CatenaryEarthed)
                        {
                            EarthedHit = true;
                        }
                    }
                    else
                    {
                        if (on.Last.CatenaryEarthed || on.First.CatenaryEarthed)
                        {
                            EarthedHit = true;
                        }
                    }
                    if (EarthedHit == true)
                    {
                        EmergencyBrakeTriggered = true;
                        DidRunInToEarthedCatenary = true;
                        this.Physics.PantographIsUp = false;
						simulation.salary.Update(UI.Salary.SalaryValues.TrainCausedIncident);
                    }
                }
            }

            // Moving onto a possession trips the brake unless it is already on, the train has
            // leave to run out of the possession, or it is an engineering train running on sight.
            if (on.Last.PossessionGiven == true && Speed > 0)
            {
                if (!EmergencyBrakeTriggered)
                {
                    if (this.IsEngineeringTrain == false || (this.IsEngineeringTrain == true && this.runningOnSight == false))
                    {
                        if (this.MayProceedOutOfPossession == false)
                        {

                            EmergencyBrakeTriggered = true;
                            DidRunInToPossession = true;
							simulation.salary.Update(UI.Salary.SalaryValues.TrainCausedIncident);
                        }
                    }
                }
            }
            if (MayProceedOutOfPossession == true && on.Last.PossessionGiven == false)
            {
                if (on.First.PossessionGiven == false)
                {
                    MayProceedOutOfPossession = false;
                }
            }


            // A train more than twice its target speed, with a target above 1 m/s, is set to the
            // target at once. Example: 30 m/s against 12 m/s drops to 12.
            if (targetSpeed > 1)
            {
                if (Speed > targetSpeed * 2)
                {
                    Speed = targetSpeed;
                }
            }

            // A front track leading to another non-empty destination trips the brake and records
            // the wrong-track salary update once, the flag keeping it from repeating; a track
            // leading to the train's own destination clears both wrong-direction flags.
            if (direction == Direction.Left)
            {
                if (on.Last.HeadedTowardsLeft != null && on.Last.HeadedTowardsLeft != "")
                {
                    if (HeadedTowards != on.Last.HeadedTowardsLeft)
					{
                        if (TrainIsSendInWrongDirection == false && TrainContinuesInWrongDirection == false)
						{
                            simulation.salary.Update(RenviRen.UI.Salary.SalaryValues.TrainExitsWrongTrack);
                            TrainIsSendInWrongDirection = true; // To reduce impact of salary policy
                            EmergencyBrakeTriggered = true;
                        }
                    }
                    else
                    {
                        TrainIsSendInWrongDirection = false;
                        TrainContinuesInWrongDirection = false;
                    }
                }
            }
            else
            {
                if (on.Last.HeadedTowardsRight != null && on.Last.HeadedTowardsRight != "")
                {
                    if (HeadedTowards != on.Last.HeadedTowardsRight)
					{
                        if (TrainIsSendInWrongDirection == false && TrainContinuesInWrongDirection == false)
						{
                            simulation.salary.Update(RenviRen.UI.Salary.SalaryValues.TrainExitsWrongTrack);
                            TrainIsSendInWrongDirection = true; // To reduce impact of salary policy
                            EmergencyBrakeTriggered = true;
                        }
                    }
                    else
                    {
                        TrainIsSendInWrongDirection = false;
                        TrainContinuesInWrongDirection = false;
                    }
                }
            }
            if (EmergencyBrakeTriggered)
            {
                if (Speed > 0D)
                {
                    //Provide emergency braking that is multiplied by three times when the driver 
                    //knows he is going too fast for his sign locations.
                    ConsistMode = Mode.EmergencyBraking;
                    // Overspeed triples the deceleration. Example: MaxDeceleration 1.2 over 0.5 s
                    // removes 0.6 m/s, or 1.8 m/s after overspeed.
                    if (wasInOverspeedSituation)
                    {
                        Speed -= (Physics.MaxDeceleration * 3) * interval;
                    }
                    else
                    {
                        Speed -= (Physics.MaxDeceleration) * interval;
                    }
                }
                else
                {
                    // Once stopped with no call open, one call is chosen by priority: possession,
                    // leaving catenary, earthed catenary with the pantograph down, brake defect,
                    // then wrong direction; a lone overspeed just releases the brake.
                    ConsistMode = Mode.StoppedAfterEmergency;

                    if (DriverCommunication == false)
                    {
                        DriverCommunication = true;
                        if (DidRunInToPossession == true)
                        {
                            CallInForRunIntoPossession();
                        }
                        else if (DidRunAwayFromCatenary == true)
                        {
                            CallInForLeaveCatenary();
                        }
                        else if (DidRunInToEarthedCatenary == true && this.Physics.PantographIsUp == false)
                        {
                            CallInForRunIntoEarthedCatenary();
                        }
                        else if (this.DefectiveEmergencyBrake == true)
                        {
                            CallInForBrakeDefect();
                        }
                        else if (TrainIsSendInWrongDirection == true && TrainContinuesInWrongDirection == false)
                        {
                            CallInForWrongDirection();
                        }
                        else if (wasInOverspeedSituation == true)
                        {
                            wasInOverspeedSituation = false;
                            driverCommunication = false;
                            EmergencyBrakeTriggered = false;
                        }
                    }
                    // Follow-up while a call is open, running on the same pass as a call just
                    // placed: after an earthing the driver asks for power once the front track is
                    // powered and the pantograph is down, and a brake defect clears at once with a
                    // 5 to 10 s timeout during which Update skips the train.
                    if (DriverCommunication == true)
                    {
                        if (DidRunInToPossession == true)
                        {
                            if (on.Last.PossessionGiven == false)
                            {
                            }
                        }
                        else if (this.DidRunInToEarthedCatenary == true)
                        {
                            if (on.Last.CatenaryPowered == true && this.physics.PantographIsUp == false)
                            {
                                CallInForPowerAfterReturn();
                                DidRunInToEarthedCatenary = false;
                            }
                        }
                        else if (DefectiveEmergencyBrake == true)
                        {
                            EmergencyBrakeTriggered = false;
                            DefectiveEmergencyBrake = false;
                            Random random = new Random();
                            SetTimeOut(random.Next(5000, 10000));
                        }
                    }
                }
            }
            else
            {
                // Without the brake flag, lost power drifts the train down at 0.03 m/s² above 40
                // km/h and 0.02 m/s² below.
                if (Physics.NeedsCatenary == true && ((on.First.CatenaryPowered == false || on.Last.CatenaryPowered == false) || this.Physics.PantographIsUp == false))
                {
                    ConsistMode = Mode.PowerlessCoasting;
                    if (Speed > 40D / 3.6D)
                    {
                        acceleration = -0.03;
                    }
                    else
                    {
                        acceleration = -0.02;
                    }
                }
                else if (StoppedForTrain == true)
                {
                    // A train marked as stopped behind another neither motors nor brakes by
                    // choice; the speed step below still holds it to the target.
                    acceleration = 0;
                    ConsistMode = Mode.Coasting;
                }
                else if (NextSignalIsSTOP() && Speed > PRESTOPLIMIT)
                {
                    // Above PRESTOPLIMIT with a stop ahead, motoring ends, so any slowing comes
                    // from the braking step below.
                    acceleration = 0;
                    ConsistMode = Mode.Coasting;
                }
                else if (this.BrakesAreNotReleasedBeforeTime < simulation.timer.Now)
                {
                    // Motoring uses full acceleration up to AccelerationCorner times the top speed
                    // and above it a = 2·amax·(1 − v/vmax), reaching zero at top speed. Example:
                    // amax 1, vmax 40, v 30 gives 0.5 m/s².
                    if (Speed > MaxTechAllowed * Physics.AccelerationCorner)
                    {
                        acceleration = (-2 * Physics.MaxAcceleration * Speed) / MaxTechAllowed + (2 * Physics.MaxAcceleration);
                    }
                    else
                    {
                        acceleration = Physics.MaxAcceleration;
                    }
                    ConsistMode = Mode.Motoring;
                }
                else
                {
                    // Until the brake hold expires the train may not gain speed.
                    if (acceleration > 0.0d) // regardless of slowmation and maximum acceleration
                    {
                        acceleration = 0.0d;// were in a situation where the has to free wheel before picking up speed again.
                    }
                    if (this.ConsistMode != Mode.ReleasingBrakes)
                    {
                        this.ConsistMode = Mode.ReleasingBrakes;
                    }
                }
            }

            // At or below target, speed grows by acceleration times interval, never past the
            // target nor below zero. Example: 10 m/s, 0.5 m/s², 0.5 s and a target of 10.1 give
            // 10.1.
            if (Speed <= targetSpeed && EmergencyBrakeTriggered == false)
            {
                Speed = Speed + (acceleration * interval) > targetSpeed ? targetSpeed : Speed + (acceleration * interval);
                if (Speed < 0.0D)
                {
                    Speed = 0.0D;
                }
            }
            else
            {
                if (EmergencyBrakeTriggered == false)
                {
                    // Above target the train brakes by at most MaxDeceleration, or just enough to
                    // reach the target this step. Example: 20 m/s, target 18, interval 0.5 and
                    // MaxDeceleration 1.2 need 4 m/s², so 0.6 m/s is removed, leaving 19.4.
                    Speed = Speed - (
                         Math.Min(((Speed - targetSpeed) / interval),
                         Physics.MaxDeceleration
                         ) * interval);
                    ConsistMode = Mode.Braking;
                }
                else
                {
                    Speed -= (Physics.MaxDeceleration) * interval;
                    ConsistMode = Mode.EmergencyBraking;
                    if (simulation.Console != null)
                    {
                        simulation.Console.Write("Train " + id + " is emergency braking.", Severity.Severe);
                    }
                }


                if (Speed < 0.0D)
                {
                    Speed = 0.0D;
                }

            }


            // A standing train whose lowest curve entry is a platform marker under 15 m ahead
            // starts its dwell: departure time, station and platform salary updates, removal of
            // the marker, which marks the stop visited, and a random timeout.
            if (Speed == 0.0D)
            {
                switch (lowestCurvedSpeed.Name)
                {
                    default:
                        break;

                    case "Platform":
                        if (CompareLocationToPlatformStop(lowestCurvedSpeed))
                        {
                            ConsistMode = Mode.WaitingAtPlatform;
                            StationDepartTime = GetDepartureTime(On.Last.Platform);
                            if (AtCorrectStation(On.Last.Platform) == true)
                            {
                                simulation.salary.Update(UI.Salary.SalaryValues.TrainStopsAtCorrectStation);
                            }
                            if (AtCorrectPlatformInStation(On.Last.Platform) == true)
                            {
                                simulation.salary.Update(UI.Salary.SalaryValues.TrainStopsAtCorrectPlatform);
                            }

                            RemoveMarker(ID, On.Last.Description, MovementMarkerReason.Platform);
                            int dwellingTimeFactor = (int)simulation.Prefs.PropertyValues["StationDwelling"].PropertyValue;
                            // The dwell scales with the StationDwelling preference as a percentage
                            // and adds 30 s. Example: 100 gives 150 000 to 510 000 ms; 50 gives 90
                            // 000 to 270 000 ms.
                            SetTimeOut(simulation.RandomProvider.Next((int)((MINSTATIONDWELLINGTIMEAT100 * dwellingTimeFactor) / 100.0f * 1000.0f) + 30000, (int)((MAXSTATIONDWELLINGTIMEAT100 * dwellingTimeFactor) / 100.0f * 1000.0f) + 30000));

                            // The signal ahead is remembered so Update can tell when it clears.
                            waitForSignalAheadOfPlatform = true;
                            signalAheadOfPlatform = signalAhead;
                        }
                        break;
                }
            }

            if (Speed != 0.0D)
            {
                // Any call the train has queued is cancelled as soon as it moves, and with it the
                // driver's busy flag, or a later emergency stop would never be phoned in.
                this.simulation.commSystem.CancelCallFromTrain(ID);
                DriverCommunication = false;
            }

            // onStopOrStart fires on the first pass at zero speed; a pending long-stop call is
            // cancelled when the emergency brake caused the stop.
            if ((Speed == 0.0D) && (WasStanding == false))
            {
                if (onStopOrStart != null)
                {
                    onStopOrStart(this);
                }
                WasStanding = true;
                if (emergencyBrakeTriggered == true)
                {
                    TimeToCallAboutBeingStopped = DateTime.MaxValue;
                }
            }

            // A restart counts only above 1.5 m/s, so a creeping train does not fire repeated stop
            // and start events.
            if ((Speed > 1.5) && (WasStanding == true))
            {

                if (onStopOrStart != null)
                {
                    onStopOrStart(this);
                }
                WasStanding = false;
            }

            if (Speed > 0.0D)
            {
                if (WaitingToCallAboutBeingStopped == true)
                {
                    WaitingToCallAboutBeingStopped = false;

                }
            }
        }

        bool CompareLocationToPlatformStop(ProfileItem platformLocation)
        {

            // A platform stop counts when the curve entry lies less than 15 m ahead.
            if (platformLocation.Distance < (15.0))
            {
                return true;
            }
            return false;
        }

        private bool AtCorrectStation(Platform platform_)
        {
            // Matches any listed stop at the same station, visited or not.
            bool result = false;
            if (platform_ != null)
            {
                foreach (PlatformItem platformItem in PlatformStops)
                {
                    if (platformItem.Platform.Station == platform_.Station)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        private bool AtCorrectPlatformInStation(Platform platform_)
        {
            // Matches the exact platform, visited or not.
            bool result = false;
            if (platform_ != null)
            {
                foreach (PlatformItem platformItem in PlatformStops)
                {
                    if (platformItem.Platform == platform_)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }


        private DateTime GetDepartureTime(Platform platform_)
        {
            // A stop at the same station sets the time and the scan goes on; the exact platform
            // sets it and ends the scan, so it wins. The time is the current simulated date with
            // the stop's time of day; DateTime.MinValue when nothing matches, which does not hold
            // the train in Update.
            DateTime result = DateTime.MinValue;
            if (platform_ != null)
            {
                foreach (PlatformItem platformItem in PlatformStops)
                {
                    if (platform_.Station == platformItem.Platform.Station)
                    {
                        DateTime currenttime = simulation.timer.Now;

                        result = currenttime.Date + platformItem.Depart.TimeOfDay;
                    }
                    if (platformItem.Platform == platform_)
                    {
                        DateTime currenttime = simulation.timer.Now;

                        result = currenttime.Date + platformItem.Depart.TimeOfDay;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
