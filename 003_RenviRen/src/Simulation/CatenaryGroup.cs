/*
 * A catenary group is a set of tracks that share an overhead supply state: earthed, powered and
 * the feeder it is attached to. Turning power on or off, or earthing the group, pushes that state
 * onto every member track and logs power changes to the simulation console when one exists. Power
 * also depends on the owning super group: the group can only be powered while the super group is
 * powered and the group itself is not earthed. Tracks join by name, and connectors are kept as a
 * duplicate-free list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.Debug;
using Common.Wrappers;
using RenviRen.Routes;


namespace RenviRen.Simulation
{
    public class CatenaryGroup : Group
    {

        #region Properties

        public int ConnectorCount
        {
            get { return connectors.Count; }
        }

        /// <summary>
        /// ID of the feeder.  Empty or null if no feeders are connected.
        /// </summary>
        public string Feeder
        {
            get { return feeder; }
            // The console message is written only when the value really changes; empty and null
            // both count as disconnected.
            set
            {
                if (feeder != value)
                {
                    feeder = value;
                    if ((simulation.Console as Object) != null)
                    {
                        if ((feeder != "") && (feeder != null))
                            simulation.Console.Write("Group " + ID + " powered by feeder " + feeder + ".", Common.Debug.Severity.Information);
                        else
                            simulation.Console.Write("Group " + ID + " disconnected from feeder.", Common.Debug.Severity.Information);
                    }
                }
            }
        }

        public bool Visited 
        { 
            get { return visited; }
            set { visited = value; }
        }
        

        #endregion

        /// <summary>
        /// New Catenary group.  Equivalent of a track group, with voltage state.
        /// </summary>
        public CatenaryGroup(string id, string name) : base(id, name)
        {
            this.connectors = new List<CatenaryConnector>();
        }

        public void AddTrack(string name)
        {
            AttachGroupAndAdd(name);
        }

        public CatenarySuperGroup SuperGroup
        {
            get { return superGroup; }
            set { superGroup = value; }
        }

        [System.ComponentModel.Description("True when the group is earthed, false otherwise.")]
        [System.ComponentModel.Category("Properties")] 
        public bool Earthed
        {
            get { return earthed; }
            // Earthing cuts power before the tracks are earthed. Un-earthing frees the tracks
            // first and restores power only if the super group is powered, so SuperGroup must be
            // set.
            set 
            {
                earthed = value;
                if (earthed)
                {
                    Powered = false;
                    Earth();
                }
                else
                {
                    UnEarth();
                    if (this.SuperGroup.Powered)
                        Powered = true;
                }
            }
        }

        [System.ComponentModel.Description("True when the group is powered, false otherwise.")]
        [System.ComponentModel.Category("Properties")] 
        public bool Powered
        {
            get
            {
                return powered;
            }

            // A request for power succeeds only when the super group is powered and the group is
            // not earthed. Any other request, including true while earthed, turns the power off
            // and logs "unpowered".
            set
            {
                if (value && SuperGroup.Powered && !Earthed)
                {
                    Enable();
                    powered = true;
                }
                else
                {
                    powered = false;
                    Disable();
                }
            }
        }

        /// <summary>
        /// Throws if no track has that description. Otherwise the track points back to this group
        /// and starts unearthed with its catenary enabled, whatever state the group is in.
        /// </summary>
        private void AttachGroupAndAdd(string name)
        {
            Track tmp = simulation.TrackByDescription(name);
            if (tmp == null)
            {
                throw new Exception("Error attaching catenary group to track named '"+name+"'.  Check the name of the track in the catenary group data.");
            }
            else
            {
                tmp.CatenaryGroup = this;
                tracks.Add(tmp);
                tmp.Unearth();
                tmp.EnableCatenary();
            }
        }
         

        /// <summary>
        /// Earth the group.
        /// </summary>
        public void Earth()
        {
            foreach (Track t in tracks)
            {
                t.Earth();
            }
        }

        public void UnEarth()
        {
            foreach (Track t in tracks)
            {
                t.Unearth();
            }            
        }

        public void Disable()
        {
            foreach (Track t in tracks)
            {
                t.DisableCatenary();
            }
            if ((simulation.Console as Object) != null)
            {
                simulation.Console.Write("Group " + Name + " unpowered.", Common.Debug.Severity.Information);
            }
            
        }

        public void Enable()
        {
            foreach (Track t in tracks)
            {
                t.EnableCatenary();
            }

            if ((simulation.Console as Object) != null)
            {
                simulation.Console.Write("Group " + Name + " powered.", Common.Debug.Severity.Information);
            }

        }



        [System.ComponentModel.Description("The list of component tracks contained within the catenary group.")]
        [System.ComponentModel.Category("Components")] 
        public string Tracks
        {
            // Built once on first read from track descriptions, each followed by two spaces, so
            // tracks "A" and "B" give "A  B  ". The result is then cached in trackStr.
            get
            {
                if (trackStr == null)
                {
                    StringBuilder trackString = new StringBuilder();
                    foreach (Track tmp in tracks)
                    {
                        trackString.Append(tmp.Description);
                        trackString.Append("  ");
                    }
                    trackStr = trackString.ToString();

                }
                return trackStr;
            }
        }

        /// <summary>
        /// Indexes the connector list directly; an index outside 0 to ConnectorCount - 1 throws.
        /// </summary>
        public CatenaryConnector this[int index]
        {
            get { return connectors[index]; }
        }

        internal void AddConnector(CatenaryConnector connector)
        {
            if (!connectors.Contains(connector))
            {
                connectors.Add(connector);
            }
        }

        #region private members

        List<CatenaryConnector> connectors;
        string feeder;
        bool visited;
        CatenarySuperGroup superGroup;
        bool earthed;
        /// <summary>
        /// Groups start out powered, before any super-group check has run.
        /// </summary>
        private bool powered = true;
        List<CatenaryGroup> neighbours;
        string trackStr;

        #endregion

    }

}
