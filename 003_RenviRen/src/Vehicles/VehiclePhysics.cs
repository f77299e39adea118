/*
 * Holds the motion and traction parameters of one vehicle type as mutable properties, all filled
 * in by the constructor. Pantograph state is derived from NeedsCatenary at construction, and
 * AccelerationCorner is the only property whose setter changes what it is given. ToString returns
 * the name, so an instance shows as its name wherever it is turned into text.
 */
namespace RenviRen.Vehicles
{
    public class VehiclePhysics
    {
        private string name;
        private int id;
        private bool heavyFreight;
        private double maxAcceleration;
        private double normalDeceleration;
        private double maxDeceleration;
        /// <summary>
        /// Expected to lie in (0, 1] when set through the property; the constructor writes this
        /// field directly, so its value is stored as given.
        /// </summary>
        private double accelerationCorner; 
        private bool needsCatenary;
        private bool hasFrontPantoOnly;
        private bool pantographIsUp;
        private bool isPassengerTrain;
        private int timeReleaseBrakes;
        private int timeReleaseEmergencyBrake;

        public bool HeavyFreight
        {
            get { return heavyFreight; }
            set { heavyFreight = value; }
        }

        public double MaxAcceleration
        {
            get { return maxAcceleration; }
            set { maxAcceleration = value; }
        }
        
        public double NormalDeceleration
        {
            get { return normalDeceleration; }
            set { normalDeceleration = value; }
        }

        public double MaxDeceleration
        {
            get { return maxDeceleration; }
            set { maxDeceleration = value; }
        }

        public double AccelerationCorner
        {
            get { return accelerationCorner; }
            set 
            {
                // Any value outside (0, 1] becomes 0.5. For example, 1.5 or 0 give 0.5, while 1
                // and 0.3 are kept as they are.
                if (value > 1 || value <= 0) accelerationCorner = 0.5;
                else accelerationCorner = value;
            }
        }
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public bool NeedsCatenary
        {
            get { return needsCatenary; }
            set { needsCatenary = value; }
        }

        public bool HasFrontPantoOnly
        {
            get { return hasFrontPantoOnly; }
            set { hasFrontPantoOnly = value; }
        }

        public bool PantographIsUp
        {
            get { return pantographIsUp; }
            set { pantographIsUp = value; }
        }
        public bool IsPassengerTrain
        {
            get { return isPassengerTrain; }
            set { isPassengerTrain = value; }
        }

        public int TimeReleaseBrakes
        {
            get { return timeReleaseBrakes; }
            set { timeReleaseBrakes = value; }
        }

        public int TimeReleaseEmergencyBrake
        {
            get { return timeReleaseEmergencyBrake; }
            set { timeReleaseEmergencyBrake = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public VehiclePhysics(string name, int ID, double MaxAcceleration, double NormalDeceleration, double MaxDeceleration,
            double AccelerationCorner, bool NeedsCatenary, bool HasFrontPantoOnly, bool IsPassengerTrain,
            int TimeReleasesBrakes, int TimeReleasesEmergencyBrakes, bool HeavyFreight)
        {
            this.Name = name;
            this.ID = ID;
            this.MaxAcceleration = MaxAcceleration;
            this.NormalDeceleration = NormalDeceleration;
            this.MaxDeceleration = MaxDeceleration;
            // The field is written directly here, so the (0, 1] check in the property setter is
            // not applied. A constructor argument of 2.0 stays 2.0 until the property is set
            // again.
            this.accelerationCorner = AccelerationCorner;
            this.NeedsCatenary = NeedsCatenary;
            this.HasFrontPantoOnly = HasFrontPantoOnly;

            // The pantograph starts raised exactly when the vehicle needs catenary and lowered
            // otherwise.
            if (NeedsCatenary)
            {
                PantographIsUp = true;
            }
            else
            {
                PantographIsUp = false;
            }

            this.IsPassengerTrain = IsPassengerTrain;
            // The plural parameter names TimeReleasesBrakes and TimeReleasesEmergencyBrakes feed
            // the singular properties.
            this.TimeReleaseBrakes = TimeReleasesBrakes;
            this.TimeReleaseEmergencyBrake = TimeReleasesEmergencyBrakes;
            this.HeavyFreight = HeavyFreight;

        }

        public override string ToString()
        {
            // Returns null if the vehicle was built with a null name.
            return name;
        }

    }

}
