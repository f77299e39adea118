using System;
using System.Collections.Generic;
using Common.Helpers;

namespace RenviRen.GamePlay
{
    /// <summary>
    /// EngineeringWorks
    /// Keeps track of engineering works
    /// Periodically checks the conditions
    /// </summary>
    public class EngineeringWorks
    {
        public event EngineeringWorksUpdated engineeringWorksUpdated;
        public event EngineeringWorksStarted engineeringWorksStarted;
        public event EngineeringWorksCompleted engineeringWorksComplete;

        /// <summary>
        /// Measured in seconds: the shortest works lasts 360 s, which is six minutes.
        /// </summary>
        private const int MINIMUMPERIOD = 6*60;
        /// <summary>
        /// Measured in minutes: the exclusive upper bound of the first start offset. It is also
        /// part of the period formula.
        /// </summary>
        private const int MAXIMUMPERIOD = 10;
        private const int HOURSTOSCHEDULE = 8;

        /// <summary>
        /// EngineeringWorkItem uses (30 - 6) / 4 = 6 minutes as the least time that must be left
        /// for a denied request to be retried.
        /// </summary>
        public const int TIMERANGESTART = 6;
        public const int TIMERANGEEND = 30;

        List<EngineeringWorkItem> works;
        int probability;

        RenviRen.Simulation.Sim simulation;

        DateTime StartTimeOffset;
        double period;

        #region constructor
        public EngineeringWorks(int probability, RenviRen.Simulation.Sim simulation)
        {
            this.works = new List<EngineeringWorkItem>();
            this.probability = probability;
            this.simulation = simulation;

            EngineeringWorkItem.simulation = simulation;
            // The first batch starts 2 to 9 minutes from now, because the upper bound of Next is
            // exclusive.
            this.StartTimeOffset = simulation.timer.Now.AddMinutes(simulation.RandomProvider.Next(2, MAXIMUMPERIOD));
            // Gap in minutes between scheduling slots; a higher probability gives a shorter gap.
            // The product is divided as integers before the constants are added. For example, 1
            // gives 360, 50 gives 187 and 99 gives 13.
            this.period = (-350 * probability / 99) + MAXIMUMPERIOD + (353);
        }
        #endregion

        #region private
        /// <summary>
        /// Subscribes to the item's events and reports the new item through
        /// engineeringWorksUpdated.
        /// </summary>
        private void ScheduleItem(DateTime StartTime, DateTime EndTime, Track Site, EngineeringWorkType type)
        {
            EngineeringWorkItem item = new EngineeringWorkItem(StartTime,
                EndTime,
                Site,
                type);

            works.Add(item);
            item.started += new EngineeringStarted(item_started);
            item.completed += new EngineeringCompleted(item_completed);

            //notify any subscribers
            if (engineeringWorksUpdated != null)
                engineeringWorksUpdated(item);
        }

        void item_completed(EngineeringWorkItem item)
        {
            if (engineeringWorksComplete != null)
                engineeringWorksComplete(item);
        }

        void item_started(EngineeringWorkItem item)
        {
            if (engineeringWorksStarted != null)
                engineeringWorksStarted(item);
        }

        /// <summary>
        /// The index advances only when nothing is removed, because RemoveAt shifts the next item
        /// into the current slot. engineeringWorksComplete is raised for every removed item,
        /// including stale ones that never started.
        /// </summary>
        private void CullWorks()
        {
            int counter = 0;
            while (counter < works.Count)
            {
                if (works[counter].Complete || works[counter].Stale)
                {
                    //this will trigger deletion events in the tracks list
                    item_completed(works[counter]);
                    works.RemoveAt(counter);
                }
                else
                {
                    counter++;
                }
            }
        }

        /// <summary>
        /// Both checks run in the same pass. Calling, once set by either check, blocks both for
        /// that item until its conversation resolves.
        /// </summary>
        private void PerformWorks()
        {
            for (int i = 0; i < works.Count; i++)
            {
                EngineeringWorkItem item = works[i];
                //if the time is passed the start, try to execute
                if (item.StartTime < simulation.timer.Now && item.ConditionsMet && !item.Calling)
                {
                    //begin eng works
                    item.Calling = true;            //the call variable is used to inhibit the engineering 
                                                    //conversation pushing forward until the call is resolved

                    item.InitiateCall();            //this will call the appropriate manager and then set the 
                                                    //call resolution
                }
                //if the time has passed the end, carry out the work unless another work is in progress
                if (item.EndTime < simulation.timer.Now && item.Active && !item.Complete && !item.Calling)
                {
                    // Complete is set here, so CullWorks removes the item later in this same
                    // Update. The end conversation still reaches the item through its result
                    // handler.
                    item.Calling = true;
                    item.Active = false;
                    item.Complete = true;
                    item.EndCall();                 //this will release any catenary which has been previously
                                                    //engineered
                }
            }
        }

        /// <summary>
        /// More works are scheduled when two or fewer remain, or when the middle item's start time
        /// has passed. For example, with 5 items, index 2 is checked.
        /// </summary>
        private bool UpdateRequired()
        {
            return (works.Count <= 2 || works[(int)(works.Count/2)].StartTime < simulation.timer.Now);
        }

        /// <summary>
        /// Schedules works over a day, for a specific time range
        /// </summary>
        /// <param name="day"></param>
        private void ScheduleWorks(DateTime day)
        {
            // Separate from simulation.RandomProvider and seeded from the system clock.
            Random RandomProvider = new Random();

            //fetch random track segment from the simulation
            if (probability > 0)
            {
                // For example, a period of 187 gives ceil(480 / 187) = 3 works, one per 187-minute
                // slot.
                int numberofworks = (int)Math.Ceiling(HOURSTOSCHEDULE * 60 / period);                 //8 hours worth of works
                for (int i = 0; i < numberofworks; i++)
                {
                    // Whole-minute offset within the slot, from 0 to period - 1.
                    double mod = RandomProvider.Next(0, (int)period);                                     //how many minutes
                    DateTime StartTime = StartTimeOffset.AddMinutes((this.period * i));
                    DateTime SupervisorRequestTime = StartTime.AddSeconds(mod * 60.0);       //adjusted t
                    // The works lasts 360 to 1799 seconds.
                    DateTime EndTime = SupervisorRequestTime.AddSeconds(RandomProvider.Next(MINIMUMPERIOD, 1800));      //between 6 and 30 mins later
                    Track Site = simulation.GetRandomBoundaryTrack(RandomProvider);

                    //schedule event
                    if (!IsScheduledForPossession(Site, SupervisorRequestTime, EndTime))
                    {
                        // Catenary works on a site without catenary are dropped rather than
                        // changed to Unspecified, so that slot stays empty.
                        EngineeringWorkType type = (RandomProvider.Next(0, 100) < 25) ? EngineeringWorkType.CatenaryEarthing : EngineeringWorkType.Unspecified; //25% chance it's cat works
                        if ((type == EngineeringWorkType.CatenaryEarthing && Site.HasCatenary) || (type == EngineeringWorkType.Unspecified))
                        {
                            ScheduleItem(SupervisorRequestTime, EndTime, Site, type);
                        }
                    }
                }
                // Advances by whole slots even when items were skipped, so the next batch follows
                // on without overlapping this one.
                StartTimeOffset = StartTimeOffset.AddMinutes(numberofworks * this.period);
            }
        }

        /// <summary>
        /// True only when an existing item on the same track starts or ends strictly between start
        /// and end. Equal times do not count.
        /// </summary>
        private bool IsScheduledForPossession(Track track, DateTime start, DateTime end)
        {
            bool retval = false;
            foreach (EngineeringWorkItem item in works)
            {
                if (item.Site == track)
                {
                    if (item.StartTime > start && item.StartTime < end)
                    {
                        retval = true;
                        break;
                    }
                    if (item.EndTime > start && item.EndTime < end)
                    {
                        retval = true;
                        break;
                    }
                }
            }
            return retval;
        }
        #endregion

        #region public
        /// <summary>
        /// The simulation, triggered by a timer, calls this function every X seconds.  
        /// </summary>
        public void Update()
        {
            //fast forward up to a day
            if (UpdateRequired())
            {
                // The batch starts at StartTimeOffset, which ScheduleWorks then moves forward.
                ScheduleWorks(StartTimeOffset);
            }

            //then update the number of works, until the first works
            PerformWorks();

            //Cull the works
            CullWorks();
        }
        #endregion
    }
}
