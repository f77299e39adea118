/*
 * Links a route element to a Bridge and reports it as route-safe exactly when that bridge's Safe
 * flag is set.
 */
namespace RenviRen.Simulation
{
    public class BridgeItem
    {
        private Bridge bridgeGroup;

        public Bridge BridgeGroup { get => bridgeGroup; set => bridgeGroup = value; }
        public bool IsSafeForRoute
        {
            get
            {
                // Throws NullReferenceException if BridgeGroup was never assigned.
                if (BridgeGroup.Safe)
                {
                    return true;
                }
                return false;
            }
        }
    }


}
