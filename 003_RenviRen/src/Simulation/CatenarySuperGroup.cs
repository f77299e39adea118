using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenviRen.Simulation
{
    /// <summary>
    /// Switches a set of catenary groups together. A failure cuts power to all of them, and they
    /// are powered again once the simulation clock passes ToResume.
    /// </summary>
    public class CatenarySuperGroup
    {
        string name;
        string description;

        Sim simulation = null;
        List<CatenaryGroup> groups;
        DateTime toResume;

        /// <summary>
        /// The friendly name used to refer to this supergroup.
        /// </summary>
        [Description("The friendly name used to refer to this super group.")]
        [Category("Properties")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The identifier used to refer to this supergroup.
        /// </summary>
        [Description("The identifier used to refer to this super group.")]
        [Category("Properties")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        bool powered = true;

        /// <summary>
        /// Returns the state of the power to this supergroup.  This includes a scheduled powering off.
        /// </summary>
        public bool Powered
        {
            get { return powered; }
            // Setting this applies the state to every member group at once, overriding any state a
            // group was given on its own.
            set
            {
                powered = value;
                if (powered)
                {
                    EnableGroups();
                }
                else
                {
                    DisableGroups();
                }
            }
        }

        /// <summary>
        /// Overrides ToString() so the name of the
        /// super group is displayed instead of the
        /// name of the class type.
        /// </summary>
        /// <returns>The name of the super group.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Gets or sets the parent simulation object reference.
        /// </summary>
        [Description("The associated simulation object.")]
        [Category("Properties")]
        public Sim Simulation
        {
            get
            {
                return this.simulation;
            }
            set
            {
                this.simulation = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CatenarySuperGroup(string name, string id)
        {
            // The constructor arguments cross over: the id becomes Description and the name
            // becomes Name. Callers pass them in that order.
            this.Description = id;
            this.Name = name;
            groups = new List<CatenaryGroup>();
        }

        /// <summary>
        /// Adds a Catenary Group to the super group.
        /// </summary>
        /// <param name="name">The name of the Catenary Group to add.</param>
        public void AddGroup(string name)
        {
            bool success = false;
            // Simulation must be set before this is called, or the loop throws a
            // NullReferenceException. Only the first group whose ID matches is added. Adding the
            // same name twice puts that group in the list twice.
            foreach (CatenaryGroup group in this.simulation.catenaryGroups)
            {
                if (group.ID == name)
                {
                    // The group keeps a back-reference to this super group, so a group ends up
                    // belonging to whichever super group added it last.
                    group.SuperGroup = this;
                    this.groups.Add(group);
                    success = true;
                    break;
                }
            }
            if (!success)
            {
                throw new Exception("Unable to add Catenary Group '" + name + "' to Super Catenary Group '" + this.Name + "'.");
            }
        }

        /// <summary>
        /// The time at which the supergroup will be re-powered following an irregular power failure.
        /// </summary>
        [Description("The time at which the supergroup will be re-powered following an irregular power failure.")]
        [Category("Properties")]
        public DateTime ToResume
        {
            get
            {
                return toResume;
            }
            set
            {
                this.toResume = value;
            }
        }

        /// <summary>
        /// Forces this supergroup to trip
        /// </summary>
        /// <param name="lengthOfFailureInSeconds">How long the trip has to last in seconds.</param>
        public void TriggerFailure(int lengthOfFailureInSeconds)
        {
            // The powered field stays true during a timed failure, so Powered does not report a
            // trip made this way.
            this.TurnOffForNSeconds(lengthOfFailureInSeconds);
            if (this.simulation.Console != null)
            {
                this.simulation.Console.Write("Catenary Super Group '" + this.Description + "' has suffered a power failure.", Common.Debug.Severity.Warning);
            }
        }

        /// <summary>
        /// Turns off this supergroup for n seconds
        /// </summary>
        /// <param name="lengthOfFailureInSeconds">The time the supergroup should be offline.</param>
        private void TurnOffForNSeconds(int lengthOfFailureInSeconds)
        {
            DisableGroups();
            this.ToResume = simulation.timer.Now.AddSeconds(lengthOfFailureInSeconds);
            // Each call subscribes once more and never unsubscribes. After repeated failures,
            // every tick runs the handler several times, and the resume check runs for the life of
            // the timer.
            this.simulation.timer.onTimeChange += new Common.Helpers.TimeChange(timer_onTimeChange);
        }

        /// <summary>
        /// On time change
        /// </summary>
        void timer_onTimeChange(object sender, Common.Helpers.TimeChangeEventArgs e)
        {
            // The comparison is strict, so groups come back on the first tick after ToResume, not
            // on it. Resetting ToResume to MaxValue makes later ticks do nothing until the next
            // failure.
            if (this.ToResume < this.simulation.timer.Now)
            {
                this.ToResume = DateTime.MaxValue;
                EnableGroups();
            }
        }

        /// <summary>
        /// Disables all the groups in the supergroup.
        /// </summary>
        private void DisableGroups()
        {
            for (int i = 0; i < groups.Count; i++)
            {
                groups[i].Powered = false;
            }
        }

        /// <summary>
        /// Enables all the groups in the supergroup.
        /// </summary>
        private void EnableGroups()
        {
            for (int i = 0; i < groups.Count; i++)
            {
                groups[i].Powered = true;
            }
        }
    }
}
