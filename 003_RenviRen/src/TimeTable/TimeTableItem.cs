/*
 * Holds one timetabled train run: its schedule (origin, destination, entry point and time, route
 * ends, running days, speed, type, coupling and reversal data) and settable spawn, delay and
 * announcement state. A run is built either empty against a Sim or as a copy of another run. The
 * copy takes the schedule and the same Sim, and starts with that runtime state at its defaults.
 * ParsePlatformStop turns a comma-separated stop string into PlatformItem entries dated against
 * EntryPoint_time. It reads the Sim's consist list and platform list, so EntryPoint_time and
 * TrainModel must be set before it runs.
 */
#pragma warning disable 1591

namespace RenviRen.TimeTable
{
    using System;
    using System.Collections.Generic;

    using RenviRen.Simulation;

    public class TimeTableItem
    {
        private string origin;
        private string destination;
        private string entryPoint;
        /// <summary>
        /// Date and time the run enters. ParsePlatformStop takes every stop's date from it and
        /// compares each arrival's time of day with its time of day.
        /// </summary>
        private DateTime entryPoint_time;
        private string start_nx;
        private string end_nx;
        private bool monday;
        private bool tuesday;
        private bool wednesday;
        private bool thursday;
        private bool friday;
        private bool saturday;
        private bool sunday;
        /// <summary>
        /// Not carried over by the copy constructor, which sets FAC to false on every copy.
        /// </summary>
        private bool fac;
        private short speed;
        private string trainType;
        private string train_id;
        private string coupleWith;
        private string coupleNewID;
        private string coupleNewDirection;
        private string reversalTrack;
        private string platformStop;
        private double platformDistance;
        /// <summary>
        /// This field, spawned, extraAnnounced, minutesDelayed, couldNotSpawn and delayAnnounced
        /// are not copied by the copy constructor, so a copy starts with them at their defaults.
        /// </summary>
        private bool stale;
        private bool spawned;
        private bool extraAnnounced;
        private double minutesDelayed;
        private bool couldNotSpawn;
        private bool delayAnnounced;
        /// <summary>
        /// Both constructors set this to DateTime.MinValue, so a new run's next attempt time is
        /// earlier than any real clock time.
        /// </summary>
        private DateTime nextSpawnAttempt;

        // Extra trains
        private bool extra;
        /// <summary>
        /// Source of the consist list and platform list read by ParsePlatformStop. The copy
        /// constructor passes on the source run's Sim.
        /// </summary>
        private Sim simulation;

        #region Properties and Accessors
        public bool ExtraAnnounced
        {
            get
            {
                return this.extraAnnounced;
            }

            set
            {
                this.extraAnnounced = value;
            }
        }

        /// <summary>
        /// Setting this keeps Delayed in step: 2.5 makes Delayed true, while 0 or a negative value
        /// makes it false. Setting Delayed directly does not change the minute count.
        /// </summary>
        public double MinutesDelayed
        {
            get
            {
                return this.minutesDelayed;
            }

            set
            {
                this.minutesDelayed = value;
                if (value > 0)
                {
                    this.Delayed = true;
                }
                else
                {
                    this.Delayed = false;
                }
            }
        }

        /// <summary>
        /// Written by the MinutesDelayed setter, and also settable on its own through Delayed.
        /// </summary>
        private bool delayed;
        private int trainModel;
        private int length;
        /// <summary>
        /// Neither constructor sets this, so it stays DateTime.MinValue until ExpectedTime is
        /// assigned.
        /// </summary>
        private DateTime expected;
        private int spawnAttempts;
        private bool dirChangeRequested;
        private bool altRequested;
        /// <summary>
        /// Filled by the copy constructor or through the property. A run built from a Sim leaves it
        /// null until it is assigned.
        /// </summary>
        private string originalEntryPoint;
        private bool isEngineeringTrain;
        private string headedTowards;
        /// <summary>
        /// Created on the first read of AttemptedTracks, so callers never see null. Copies start
        /// without it.
        /// </summary>
        private List<Track> attemptedTracks;
        /// <summary>
        /// Each constructor gives this a list. The PlatformStops setter can replace it, and a null
        /// list would make GetPlatformStops and ParsePlatformStop throw.
        /// </summary>
        private List<PlatformItem> platformStops;

        public bool CouldNotSpawn
        {
            get
            {
                return this.couldNotSpawn;
            }

            set
            {
                this.couldNotSpawn = value;
            }
        }

        public bool DelayAnnounced
        {
            get
            {
                return this.delayAnnounced;
            }

            set
            {
                this.delayAnnounced = value;
            }
        }

        public DateTime NextSpawnAttempt
        {
            get
            {
                return this.nextSpawnAttempt;
            }

            set
            {
                this.nextSpawnAttempt = value;
            }
        }

        public bool Stale
        {
            get
            {
                return this.stale;
            }

            set
            {
                this.stale = value;
            }
        }

        public bool Spawned
        {
            get
            {
                return this.spawned;
            }

            set
            {
                this.spawned = value;
            }
        }

        public bool Extra
        {
            get
            {
                return this.extra;
            }

            set
            {
                this.extra = value;
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Copies the timetable fields from another run. Request flags, spawn attempts,
        /// ExpectedTime and the attempted track list are left at their defaults.
        /// </summary>
        public TimeTableItem(TimeTableItem toCopy)
        {
            this.NextSpawnAttempt = DateTime.MinValue;
            this.origin = toCopy.origin;
            this.destination = toCopy.destination;
            this.entryPoint = toCopy.entryPoint;
            // Taken from the source's current entry point, not from its OriginalEntryPoint. A copy
            // made after the source's entry point changed therefore records the changed one.
            this.originalEntryPoint = this.entryPoint;
            this.entryPoint_time = toCopy.entryPoint_time;
            this.start_nx = toCopy.start_nx;
            this.end_nx = toCopy.end_nx;
            this.monday = toCopy.monday;
            this.tuesday = toCopy.tuesday;
            this.wednesday = toCopy.wednesday;
            this.thursday = toCopy.thursday;
            this.friday = toCopy.friday;
            this.saturday = toCopy.saturday;
            this.sunday = toCopy.sunday;
            this.FAC = false;
            this.speed = toCopy.speed;
            this.trainType = toCopy.trainType;
            this.train_id = toCopy.train_id;
            this.coupleWith = toCopy.coupleWith;
            this.coupleNewID = toCopy.coupleNewID;
            this.coupleNewDirection = toCopy.coupleNewDirection;
            this.reversalTrack = toCopy.reversalTrack;
            this.platformStop =
                    toCopy.platformStop;
            this.platformDistance = toCopy.platformDistance;
            this.length = toCopy.length;
            this.headedTowards = toCopy.HeadedTowards;
            this.trainModel = toCopy.trainModel;
            this.simulation = toCopy.simulation;
            // The copy gets its own stop list holding the same stops, so stops added to either run
            // stay with that run.
            this.PlatformStops = new List<PlatformItem>(toCopy.PlatformStops);
        }

        /// <summary>
        /// Builds an empty run tied to a simulation. Every schedule field stays at its default
        /// until set through the properties, so TrainModel starts as 0.
        /// </summary>
        public TimeTableItem(Sim simulation)
        {
            this.NextSpawnAttempt = DateTime.MinValue;
            this.simulation = simulation;
            this.PlatformStops = new List<PlatformItem>();
        }

        /// <summary>
        /// Gives a short label in braces: train ID, entry point, then the entry time's short date
        /// and short time, formatted by the current culture.
        /// </summary>
        public override string ToString()
        {
            return "{ " + this.Train_ID + " " + this.EntryPoint + " " + this.EntryPoint_time.ToShortDateString() + " " + this.EntryPoint_time.ToShortTimeString() + " }";
        }

        public bool Delayed
        {
            get
            {
                return this.delayed;
            }

            set
            {
                this.delayed = value;
            }
        }

        public int TrainModel
        {
            get
            {
                return this.trainModel;
            }

            set
            {
                this.trainModel = value;
            }
        }

        public double PlatformDistance
        {
            get
            {
                return this.platformDistance;
            }

            set
            {
                this.platformDistance = value;
            }
        }

        public int TrainLength
        {
            get
            {
                return this.length;
            }

            set
            {
                this.length = value;
            }
        }

        public DateTime ExpectedTime
        {
            get
            {
                return this.expected;
            }

            set
            {
                this.expected = value;
            }
        }

        public short Speed
        {
            get
            {
                return this.speed;
            }

            set
            {
                this.speed = value;
            }
        }

        public string Train_Type
        {
            get
            {
                return this.trainType;
            }

            set
            {
                this.trainType = value;
            }
        }

        public string Train_ID
        {
            get
            {
                return this.train_id;
            }

            set
            {
                this.train_id = value;
            }
        }

        public bool DirChangeRequested
        {
            get
            {
                return this.dirChangeRequested;
            }

            set
            {
                this.dirChangeRequested = value;
            }
        }

        public bool AltRequested
        {
            get
            {
                return this.altRequested;
            }

            set
            {
                this.altRequested = value;
            }
        }

        public int SpawnAttempts
        {
            get
            {
                return this.spawnAttempts;
            }

            set
            {
                this.spawnAttempts = value;
            }
        }

        public string OriginalEntryPoint
        {
            get
            {
                return this.originalEntryPoint;
            }

            set
            {
                this.originalEntryPoint = value;
            }
        }

        public string EntryPoint
        {
            get
            {
                return this.entryPoint;
            }

            set
            {
                this.entryPoint = value;
            }
        }

        public DateTime EntryPoint_time
        {
            get
            {
                return this.entryPoint_time;
            }

            set
            {
                this.entryPoint_time = value;
            }
        }

        public string Origin
        {
            get
            {
                return this.origin;
            }

            set
            {
                this.origin = value;
            }
        }

        public string Destination
        {
            get
            {
                return this.destination;
            }

            set
            {
                this.destination = value;
            }
        }

        public string Start_NX
        {
            get
            {
                return this.start_nx;
            }

            set
            {
                this.start_nx = value;
            }
        }

        public string End_NX
        {
            get
            {
                return this.end_nx;
            }

            set
            {
                this.end_nx = value;
            }
        }

        public bool Monday
        {
            get
            {
                return this.monday;
            }

            set
            {
                this.monday = value;
            }
        }

        public bool Tuesday
        {
            get
            {
                return this.tuesday;
            }

            set
            {
                this.tuesday = value;
            }
        }

        public bool Wednesday
        {
            get
            {
                return this.wednesday;
            }

            set
            {
                this.wednesday = value;
            }
        }
        public bool Thursday
        {
            get
            {
                return this.thursday;
            }

            set
            {
                this.thursday = value;
            }
        }

        public bool Friday
        {
            get
            {
                return this.friday;
            }

            set
            {
                this.friday = value;
            }
        }

        public bool Saturday
        {
            get
            {
                return this.saturday;
            }

            set
            {
                this.saturday = value;
            }
        }

        public bool Sunday
        {
            get
            {
                return this.sunday;
            }

            set
            {
                this.sunday = value;
            }
        }

        public bool FAC
        {
            get
            {
                return this.fac;
            }

            set
            {
                this.fac = value;
            }
        }

        public string CoupleWith
        {
            get
            {
                return this.coupleWith;
            }

            set
            {
                this.coupleWith = value;
            }
        }

        public string CoupleNewID
        {
            get
            {
                return this.coupleNewID;
            }

            set
            {
                this.coupleNewID = value;
            }
        }

        public string CoupleNewDirection
        {
            get
            {
                return this.coupleNewDirection;
            }

            set
            {
                this.coupleNewDirection = value;
            }
        }

        public string ReversalTrack
        {
            get
            {
                return this.reversalTrack;
            }

            set
            {
                this.reversalTrack = value;
            }
        }

        public bool IsEngineeringTrain
        {
            get
            {
                return this.isEngineeringTrain;
            }

            set
            {
                this.isEngineeringTrain = value;
            }
        }

        public string HeadedTowards
        {
            get
            {
                return this.headedTowards;
            }

            set
            {
                this.headedTowards = value;
            }
        }

        /// <summary>
        /// Creates the list on first access and has no setter, so callers change the returned list
        /// in place.
        /// </summary>
        public List<Track> AttemptedTracks
        {
            get
            {
                if (this.attemptedTracks == null)
                {
                    this.attemptedTracks = new List<Track>();
                }

                return this.attemptedTracks;
            }
        }

        public List<PlatformItem> PlatformStops
        {
            get
            {
                return this.platformStops;
            }

            set
            {
                this.platformStops = value;
            }
        }

        /// <summary>
        /// Returns an array copy of the stop list as it is at call time. Stops added later do not
        /// appear in it, and changing the array does not change the list.
        /// </summary>
        public PlatformItem[] GetPlatformStops()
        {
            PlatformItem[] data = new PlatformItem[this.PlatformStops.Count];
            this.PlatformStops.CopyTo(data);
            return data;
        }

        /// <summary>
        /// Reads groups of four comma-separated fields (station name, platform number, arrival,
        /// departure) and appends a PlatformItem for each matching platform to any stops already
        /// held. An empty string adds nothing, and a null string throws NullReferenceException. A
        /// field count that is not a multiple of four throws IndexOutOfRangeException on the last
        /// group, after earlier groups were already added. A trailing comma adds an empty field and
        /// so breaks the count too.
        /// </summary>
        internal void ParsePlatformStop(string rawPlatformData)
        {
            if (rawPlatformData.Length > 0)
            {
                char[] seperator = new char[] { ',' };
                string[] splitStops = rawPlatformData.Split(seperator);

                int i = 0;
                while (i < splitStops.Length)
                {
                    // Fields are trimmed, so spaces after commas are allowed. The station name is
                    // matched case-insensitively further down.
                    string stationName = splitStops[i].Trim();
                    string PlatformID = splitStops[i + 1].Trim();
                    string ArrivalString = splitStops[i + 2].Trim();
                    string DepartureString = splitStops[i + 3].Trim();

                    // Parsed before the skip test, so a non-numeric platform number throws
                    // FormatException even for a stop that would be skipped.
                    int platformId = Convert.ToInt32(PlatformID);

                    // An arrival of --:-- skips the group. Every group is skipped when the consist
                    // for TrainModel is not a passenger train. The consist lookup runs only for
                    // groups whose arrival is not --:--, because the first test short-circuits.
                    if (ArrivalString != "--:--" && this.simulation.consistList.ConsistPhysics(this.TrainModel).IsPassengerTrain)
                    {
                        // Both dates start from the entry date. The day shifts below are applied
                        // to these before the parsed times of day are put back on them.
                        DateTime arrival = this.entryPoint_time;
                        DateTime departure = this.entryPoint_time;

                        // A time-only string parses to today's date with that time, and in the end
                        // only the time of day is kept. Either string failing to parse throws
                        // FormatException.
                        DateTime tempArrival = DateTime.Parse(ArrivalString);
                        DateTime tempDeparture = DateTime.Parse(DepartureString);

                        // A stop whose arrival time of day lies more than twelve hours before the
                        // entry's is reached after midnight, so both its dates move to the next
                        // day. A stop timed before a delayed entry stays on the entry date.
                        if (tempArrival.TimeOfDay < this.entryPoint_time.TimeOfDay - TimeSpan.FromHours(12))
                        {
                            // Worked numbers: entry 23:30 and arrival 00:15 give 00:15 < 11:30, so
                            // the stop moves to the next day. With an entry before 12:00, such as
                            // 08:00, the threshold is negative and no stop ever moves.
                            arrival = arrival.AddDays(1);
                            departure = departure.AddDays(1);
                        }

                        // Covers a stop that spans midnight: arrival 23:58 and departure 00:02 put
                        // the departure one day after the arrival. Both values come from time-only
                        // strings parsed together, so this in effect compares times of day.
                        if (tempDeparture < tempArrival)
                        {
                            departure = departure.AddDays(1);
                        }

                        // Both times are moved onto the dates found above.
                        tempArrival = arrival.Date + tempArrival.TimeOfDay;
                        tempDeparture = departure.Date + tempDeparture.TimeOfDay;

                        // Uses the first platform whose station and number match. When none
                        // matches, the stop is dropped without error.
                        foreach (Platform platform in this.simulation.platforms)
                        {
                            if (platform.Station.ToLower() == stationName.ToLower() && platform.Number == platformId)
                            {
                                this.PlatformStops.Add(new PlatformItem(platform, tempArrival, tempDeparture));
                                break;
                            }
                        }
                    }

                    // Moves to the next group of four fields.
                    i += 4;
                }
            }
        }
        #endregion
    }
}
