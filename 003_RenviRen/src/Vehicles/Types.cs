using System;

namespace RenviRen.Vehicles {
	/// <summary>The train type.</summary>
	public enum Type {
        /// <summary>Freight train. Allows lower acceleration and deceleration rates.</summary>
		Freight,
        /// <summary>Passenger train. Allows lower acceleration and higher deceleration rates.</summary>
		Passenger,
        /// <summary>High speed train. Allows higher acceleration and higher deceleration rates.</summary>
		HighSpeed
	}

    /// <summary>The direction the train is heading in.</summary>
	public enum Direction {
        /// <summary>Heading towards the left.</summary>
		Left,
        /// <summary>Heading towards the right.</summary>
		Right
	}

    /// <summary>A delegate which is triggered when the train changes between coasting and motoring.</summary>
    /// <param name="train">The train object whose state was changed.</param>
    public delegate void ConsistStopStartChange(Consist train);
}
