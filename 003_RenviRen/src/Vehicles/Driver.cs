
namespace RenviRen.Vehicles {
	/// <summary>Indicates the driver's current active tasks.</summary>
	public enum Mode {
        /// <summary>Player driver is still driving smoothly.</summary>
		Motoring,
        /// <summary>Player driver is coasting.</summary>
        Coasting,
        /// <summary>Player driver is passing power off signs.</summary>
        PowerlessCoasting,
        /// <summary>Brakes are activated, but power has been dropped.</summary>
        BrokenPower,
        /// <summary>Player driver is releasing brakes.</summary>
		ReleasingBrakes,
        /// <summary>Player driver is waiting for passengers while at a platform.</summary>
		WaitingAtPlatform,
        /// <summary>Player driver is braking gently.</summary>
		Braking,
        /// <summary>Player driver is braking in an emergency stop.</summary>
        EmergencyBraking,
        /// <summary>Player driver has completed an emergency stop, but must reset brakes.</summary>
        StoppedAfterEmergency,
        /// <summary>Player driver has activated a telephone object.</summary>
        AtTelephone,
        /// <summary>Player driver is standing still.</summary>
        Stopped
	}

    /// <summary>Used to determine whether a driver should brake for something ahead of them.</summary>
	public struct DriverSees {
		/// <summary>The distance the driver must travel before contact with the obj.</summary>
		public double distance;
		/// <summary>The object.</summary>
		public object obj;
	}

    /// <summary>Where a conductor might interact with a player.</summary>
    public struct MovementMarker {
        /// <summary>The marker's track reference.</summary>
        public Track track;
        /// <summary>The marker's distance reference.</summary>
        public double distance;
        /// <summary>The reason for the marker - does it directly affect the driver.</summary>
        public MovementMarkerReason reason;
        /// <summary>The platform if Reason is set to 'Platform'.</summary>
        public Platform platform;
    }

    /// <summary>The reason for a special movement marker.</summary>
    public enum MovementMarkerReason {
        /// <summary>The conductor warns of a reversal.</summary>
        Reversal,
        /// <summary>The conductor warns of a platform.</summary>
        Platform
    }
}
