/*
 * Groups of tracks under an id and a name, with one subclass that adds visibility. The subclass
 * looks tracks up through the shared simulation and points each one back at its group. The
 * simulation reference is static, so it must be set through Simulation on any group before a
 * VisibilityGroup adds tracks or changes visibility. Setting it on one group changes it for all
 * groups.
 */
using System;
using System.Collections.Generic;

namespace RenviRen.Simulation {
    public class Group {
        protected string id;
        protected string name;
        /// <summary>
        /// Static, so a single Sim is shared by every Group and subclass instance.
        /// </summary>
        protected static Sim simulation;
        protected List<Track> tracks;

        public string ID { get { return id; } set { id = value; } }
        public string Name { get { return name; } set { name = value; } }
        public Sim Simulation { get { return simulation; } set { simulation = value; } }

        public Group(string id, string name) {
            this.name = name;
            this.id = id;
            tracks = new List<Track>();
        }

        /* = S = Return the group id = S = */
        public override string ToString() {
            return (this.ID);
        }
    }
    public class VisibilityGroup : Group {
        private double visibility;
        public double Visibility { 
            get { return visibility; }
            set {
                // Only a real change is written to the console, with one decimal, e.g. 12.345
                // shows as "12.3m.".
                if (this.visibility != value) {
                    this.visibility = value;
                    if (simulation.Console != null) simulation.Console.Write("Visibility Group '" + name + "' has visibility of " + visibility.ToString("0.0") + "m.", Common.Debug.Severity.Normal);
                }            
            }
        }

        public VisibilityGroup(string id, string name, double visibility)
            : base(id, name) {
            // The constructor assigns the field directly, so the starting visibility is not
            // logged.
            this.visibility = visibility;
        }
        public void AddTrack(string name) {
            this.AttachGroupAndAdd(name);
        }
        public void AddBlock(string name) {
            // A block adds every track of the section with that id, each one found again by its
            // description.
            Section s = simulation.SectionWithID(name);

            foreach (Track t in s.Tracks) {
                AttachGroupAndAdd(t.Description);
            }
        }
        private void AttachGroupAndAdd(string name) {
            Track track = simulation.TrackByDescription(name);
            track.VisibilityGroup = this;
            tracks.Add(track);
        }
    }
}
