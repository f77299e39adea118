/*
 * Base for catenary connectors, holding the name, description, connector kind and simulation
 * shared by subclasses, plus the Status and ConnectorType enums they use.
 */
using System;

namespace RenviRen.Simulation
{
    public class CatenaryConnector
    {
        private ConnectorType type;

        public ConnectorType Type
        {
            get { return type; }
            // Only subclasses can set the kind; CatenaryParallel sets Parallel in its constructor.
            protected set { type = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private Sim simulate;

        /// <summary>
        /// Protected so subclasses can pass the simulation on, as CatenaryParallel does when it
        /// raises trips.
        /// </summary>
        protected Sim simulation
        {
            get { return simulate; }
            set { simulate = value; }
        }

        public CatenaryConnector(string name, string description, Sim simulation)
        {
            this.name = name;
            this.description = description;
            this.simulation = simulation;
        }

        public enum Status
        {
            /// <summary>
            /// Catenary Not Connected
            /// </summary>
            Open,
            /// <summary>
            /// Catenary Connected
            /// </summary>
            Closed,
            /// <summary>
            /// Protective Trip Resulting In No Current
            /// </summary>
            Tripped
        }

        public enum ConnectorType
        {
            /// <summary>
            /// Marks connectors built with a feeder and one group, as opposed to Parallel ones
            /// joining two groups.
            /// </summary>
            Serial,
            Parallel
        }
    }
}
