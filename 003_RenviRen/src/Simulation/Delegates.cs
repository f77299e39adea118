using System;
using System.Collections.Generic;
using RenviRen.Vehicles;
using RenviRen.GamePlay;


using System.Windows.Forms;
using RenviRen;
using System.Drawing.Drawing2D;

namespace RenviRen.Simulation
{
    /// <summary>
    /// Carries the connector and its new status.
    /// </summary>
    public delegate void OnStateChange(CatenaryConnector connector, CatenaryConnector.Status status);
    public delegate void ConsistSpeedChange(Consist train);

    public delegate void OnViewDebug(object sender, string text);

    public delegate void OnDespawn(Consist consist);

    /// <summary>
    /// Progress value for a loading step.
    /// </summary>
    public delegate void LoadUpdate(double value);

    public delegate void EndSimulation();

    /// <summary>
    /// Carries the simulated time at which the failure is due.
    /// </summary>
    public delegate void FailureScheduled(DateTime time);

    ///<summary>
    ///Triggered when clicking an object on the design panel.
    ///</summary>
    ///<param name="sender">The Sim calling this event handler.</param>
    ///<param name="e">Where the click was made.</param>
    public delegate void OnDesignClick(object sender, SimObjectDesignClickArgs e);

    ///<summary>
    ///Triggered when the mouse moves over the design panel.
    ///</summary>
    ///<param name="sender">The Sim calling this event handler.</param>
    ///<param name="e">Where the cursor is relative to point in the frame of the panel.</param>
    public delegate void OnDesignMove(object sender, MouseRectArgs e);

    /// <summary>
    /// Dictionary keyed by int with a string per pressed key.
    /// </summary>
    public delegate void KeysPressedChanged(Dictionary<int,string> keysPressed);

    ///<summary>
    ///Triggered when hovering an object on the design panel.
    ///</summary>
    ///<param name="sender">The Sim calling this event handler.</param>
    ///<param name="e">What the cursor is hovering over. Will be NULL if not! Check before referring to anything in class.</param>
    public delegate void OnDesignHover(object sender, SimObjectHoverArgs e);

    ///<summary>
    ///Triggered when a flank click is made on the design panel.
    ///</summary>
    ///<param name="sender">The Sim calling this event handler.</param>
    ///<param name="e">Where the click was made.</param>
    public delegate void OnFlankClick(object sender, SimObjectDesignClickArgs e);

    public delegate void OnHoverText(object sender, SimObjectHoverArgs e);

    public delegate void OnSimTimeChange(object sender, Common.Helpers.TimeChangeEventArgs e);

    public delegate void GreasingAdded(Greasing sender);
    public delegate void EngineeringWorkAdded(EngineeringWorkItem sender);

    /// <summary>
    /// TrackOccupationChanged Delegate.
    /// </summary>
    /// <param name="track">Pointer to a Track object which has had a change.</param>
    public delegate void TrackOccupationChanged(Track track);

    /// <summary>
    /// Defines an engineering work in the scenario file.
    /// </summary>
    public struct ScenarioEngineeringWork
    {
        /// <summary>
        /// Start and end of the works window.
        /// </summary>
        public DateTime startTime;
        public DateTime endTime;

        /// <summary>
        /// Track name, resolved to a Track when loaded.
        /// </summary>
        public String track;
    }

    public struct ScenarioExistingConsist
    {
        public string ID;
        public int physics;
        public int length;
        public string track;
        /// <summary>
        /// Position along the named track.
        /// </summary>
        public Double distance;
        public Vehicles.Direction direction;
        //passenger or freight
        public string type;
    }

    /// <summary>
    /// Defines an occupancy light in a scenario file.
    /// </summary>
    public struct ScenarioOccupancyLight
    {
        public DateTime startTime;
        public DateTime endTime;

        public String track;
    }

    /// <summary>
    /// A consist that appears on spawnTrack at spawnTime with the given speed.
    /// </summary>
    public struct ScenarioSpawnConsist
    {
        public string ID;
        /// <summary>
        /// Number of the physics profile to use.
        /// </summary>
        public int physics;
        public int length;
        public string spawnTrack;
        public DateTime spawnTime;
        public int speed;
        //passenger or freight
        public string type;
    }

    /// <summary>
    /// Defines the possible times when a switch may be Out of Correspondence.
    /// </summary>
    public struct ScenarioSwitchOOC
    {
        public DateTime startTime;
        public DateTime endTime;
        /// <summary>
        /// The switch is named by string and resolved later.
        /// </summary>
        public String switchName;
    }

}
