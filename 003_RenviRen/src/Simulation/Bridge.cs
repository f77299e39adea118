/*
 * Holds the status of a movable bridge and its interlocking. Safe is true only when the
 * interlocking is Available and the bridge is Closed, so any other combination, including Broken,
 * reads as unsafe.
 */
using System.Collections.Generic;

namespace RenviRen.Simulation
{
    public class Bridge
    {
        public enum BridgeStatus { Open, Opening, Closed, Closing, Broken }
        public enum InterlockingStatus { Available, GivenAway, Token, GivenBack }
        
        private List<BridgeItem> Item;
        public BridgeStatus State;
        public InterlockingStatus Interlocking;
        private bool safe;

        public bool Safe
        {
            get
            {
                if (this.Interlocking == InterlockingStatus.Available && State == BridgeStatus.Closed)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
