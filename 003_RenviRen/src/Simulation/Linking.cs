/*
 * Looks up a switch by name: SwitchWithName scans the list in order and returns the first switch
 * whose Description equals the name, or null.
 */
using System;
using System.Collections.Generic;

namespace RenviRen.Simulation
{
    public class Linking
    {
        public static Switch SwitchWithName(List<Switch> switches, string name)
        {
            Switch result = null;
            foreach (Switch currentSwitch in switches)
                if (currentSwitch.Description.Equals(name))
                {
                    result = currentSwitch;
                    break;
                }
            return result;
        }
    }
}
