/*
 * One stop in a timetable entry: the platform, the arrival and departure times, and a Visited flag
 * for other code to set once the stop is made. The constructor stores the times exactly as given.
 */
using System;
using Common.Helpers;
using RenviRen.Simulation;

namespace RenviRen
{
    public class PlatformItem
    {
        private Platform platform;
        private DateTime arrive;
        private DateTime depart;

        #region get set
        public DateTime Depart
        {
            get
            {
                return this.depart;
            }
            set
            {
                this.depart = value;
            }
        }

        public DateTime Arrive
        {
            get
            {
                return this.arrive;
            }
            set
            {
                this.arrive = value;
            }
        }

        public Platform Platform
        {
            get
            {
                return this.platform;
            }
            set
            {
                this.platform = value;
            }
        }
        #endregion
        #region constructor
        public PlatformItem(Platform platform, DateTime arrive, DateTime depart) { 
            this.Platform = platform;
            this.Arrive = arrive;
            this.Depart = depart;
        }

        private bool visited;

        public bool Visited
        {
            get { return this.visited; }
            set { this.visited = value; }
        }

        #endregion

        /// <summary>
        /// Uses only the arrival time, in 24-hour HH:mm form, so platform 3 of "Central" with
        /// arrival 14:05 reads "Central 3 @ 14:05". A null platform throws here.
        /// </summary>
        public override string ToString()
        {
            return platform.Station + " " + platform.Number.ToString() + " @ " + arrive.ToString("HH:mm");
        }
    }
}
