/*
 * Holds a group name, assigned through the Name property by the constructor, and a list of
 * RRCrossing entries that the constructor creates empty.
 */
using System.Collections.Generic;

namespace RenviRen.Simulation
{
    /// <summary>
    /// Groups of level crossings, by name
    /// </summary>
    class RRCrossingGroups
    {

        private Sim simulation;
        private List<RRCrossing> groups;

        private string name;

        public RRCrossingGroups(string name)
        {
            this.Name = name;
            this.groups = new List<RRCrossing>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }
}
