/*
 * Models a switch joining two catenary groups and checks, each time it closes, whether the join
 * creates a fault. Setting State notifies subscribers first. Then, only on a change to Closed, it
 * compares the powered and earthed flags and the feeders of the source and destination groups, and
 * asks CatenaryNetwork to trip the affected feeders. The constructor stores the starting status
 * directly, so no handlers run and no trip check happens at construction.
 */
using System;
using RenviRen.Simulation;

namespace RenviRen.Infrastructure
{
    public class CatenaryParallel : CatenaryConnector
    {
        /// <summary>
        /// Backing delegate for onStatusChange; it is null until a handler is added, which is why
        /// the State setter tests it before calling.
        /// </summary>
        private OnStateChange statusChangeHandlers;

        private CatenaryGroup source;
        public CatenaryGroup destination;
        private Status state;

        public event OnStateChange onStatusChange
        {
            add { statusChangeHandlers += value; }
            remove { statusChangeHandlers -= value; }
        }

        public CatenaryGroup Source
        {
            get { return source; }
            set { source = value; }
        }

        public CatenaryGroup Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        public CatenaryParallel(string name, string description, CatenaryGroup source, CatenaryGroup destination, Status defaultStatus, Sim simulation)
            : base(name, description, simulation)
        {
            this.Type = ConnectorType.Parallel;
            this.source = source;
            this.destination = destination;
            // Writes the field rather than State, so a connector built Closed across a fault does
            // not trip here.
            this.state = defaultStatus;
        }

        public override string ToString()
        {
            return this.Description + ": " + this.State.ToString();
        }

        /// <summary>
        /// Toggles between Open and Closed through State, so a close runs the fault checks; a
        /// Tripped connector is left as it is.
        /// </summary>
        public void Move()
        {
            if (this.State == Status.Closed)
            {
                this.State = Status.Open;
            }
            else if (this.State == Status.Open)
            {
                this.State = Status.Closed;
            }
        }

        public Status State
        {
            get
            {
                return state;
            }
            set
            {
                // Setting the same value again does nothing: no event and no trip check.
                if (this.state != value)
                {
                    state = value;

                    if (statusChangeHandlers != null)
                    {
                        // Handlers see the new status before any trip is raised.
                        statusChangeHandlers(this, this.State);
                    }

                    /// Attempt To Close Circuit
                    ///
                    if (this.state == Status.Closed)
                    {
                        // A powered source joined to an earthed destination trips the source's
                        // feeder; the mirror case below trips the destination's feeder.
                        if (this.source.Powered) // i.e Feeding from source AC
                        {
                            if (this.destination.Earthed) // earthed
                            {
                                CatenaryNetwork.TriggerTrip(this.source.Feeder, simulation);
                            }
                        }
                        if (this.source.Earthed)   // feeding from earth
                        {
                            if (this.destination.Powered) // destination is powered
                            {
                                CatenaryNetwork.TriggerTrip(this.destination.Feeder, simulation);
                            }
                        }
                        if (this.source.Powered && this.destination.Powered)
                        {
                            // Two powered groups on the same feeder close without a trip; groups
                            // on different feeders trip both feeders.
                            if (this.destination.Feeder != this.source.Feeder) // i.e. mis - earth
                            {
                               // The first trip clears the feeders of both joined groups, so the source
                               // feeder is read before it.
                               string sourceFeeder = this.source.Feeder;
                               CatenaryNetwork.TriggerTrip(this.destination.Feeder, simulation); CatenaryNetwork.TriggerTrip(sourceFeeder, simulation);
                            }
                        }


                    }
                }

            }

        }
    }
}
