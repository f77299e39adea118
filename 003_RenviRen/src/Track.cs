using System;
using Common.Debug;
using RenviRen;
using RenviRen.Vehicles;
using System.Drawing;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Direction = RenviRen.Direction;
using System.Resources;
using RenviRen.Simulation;
using Common.Helpers;
using RenviRen.Routes;

namespace RenviRen
{
	/// <summary>
	/// Saved state covers only location, type, length, max speed, description, direction,
	/// occupation and route count; links, signals, sections, flanks and handlers are not written
	/// and must be rebuilt after loading.
	/// </summary>
	[Serializable]
	public class Track : ISerializable
	{
		/// <summary>
		/// Possible types of a track
		/// </summary>
		public enum Type 
		{ 
			Boundary, 
			Interior,
			/// <summary>
			/// SpawnPoint is pinned to 10, so Boundary stays 0 and Interior stays 1 whatever values
			/// are inserted between them.
			/// </summary>
			SpawnPoint = 10
		}
		#region Fields
		//logical fields
		private List<Switch> flanks;
		private List<Mirror> mirrors;

		private Direction spawnDirection;
		private bool isWrongLine = false;
		private bool catenaryEarthed = false;
		private bool catenaryPowered = false;
		private Platform platform = null;
		private BridgeItem bridge = null;
		private bool spawningDisabled = false;
		private string friendlyName;
		private string nearestSignal;
		private CatenaryGroup catenaryGroup;
		private VisibilityGroup visibilityGroup;
		private Section blockSection;
		private int routeCount = 0;
		private OnTrackOccupationChange occupationChangeHandlers;
		private Point location = new Point();
		private int length = 25;
		private bool edit = false;
		private string description = "";
		private Signal left = null;
		private Signal right = null;
		private int occupation;
		public Direction direction_ = Direction.Neutral;
		private Track.Type type;
		public Section sectionLeft;
		public Section sectionRight;
		public Sim simulation;
		public List<Switch> switches;
		private OnTrackOccupy occupyHandlers;
		private OnTrackOccupy deoccupyHandlers;
		private OnTrackDeRoute deRouteHandlers;
		private OnTrackRoute routeHandlers;
		public OnFirstTrackOccupy onFirstTrackOccupy;
		public OnNonFirstTrackOccupy onNonFirstTrackOccupy;
		private bool isBlockSection;
		private int storedMaxSpeed;
		private int maxSpeed;
		private int ratedSpeed;
		public Route route;
		/// <summary>
		/// Array of switches on a track
		/// </summary>
		public string[] linksToSwitches;
		/// <summary>
		/// Array of mirrors, if any, on a track
		/// </summary>
		public string[] linkstoMirrors;
		private string headedTowardsRight;
		private string headedTowardsLeft;
		private bool wrongLineWorkingIsActive=false;
		public string blockLeft = "";
		public string blockRight = "";
		/// <summary>
		/// ResourceManager to look up resource strings
		/// </summary>
		public static ResourceManager rm;
        /// <summary>
        /// Source for sounds
        /// </summary>
		public static XMLTree soundTree;
        /// <summary>
        /// The simulation clock for tracks to use.
        /// </summary>
        public static SimTimer simTimer;

        /// <summary>
        /// Is a shortcut placed
        /// </summary>
        private bool shortCutPlaced = false;
        /// <summary>
        /// Is a possession given
        /// </summary>
        private bool possessionGiven = false;

        /// <summary>
        /// Track on the left side
        /// </summary>
        private Track leftTrack;

        /// <summary>
        /// Track on the right side
        /// </summary>
        private Track rightTrack;
 
		/// <summary>
		/// Signal on this track
		/// </summary>
		private Signal signal;

		#endregion
		internal List<Mirror> Mirrors { get { return mirrors; } }

		public Direction SpawnDirection { get { return spawnDirection; } set { spawnDirection = value; } }
		public bool IsWrongLine { get { return isWrongLine; } set { isWrongLine = value; } }
		public bool HasCatenary { get { return CatenaryGroup != null; } }
		public bool CatenaryEarthed 
		
		{ 
			// Earthing always drops power; unearthing takes power back from the catenary group, so
			// CatenaryGroup must be set before earthing is cleared.
			get { return catenaryEarthed; } set {
				catenaryEarthed = value;
				if (value)
				{
					catenaryPowered = false;
				}
				else
				{
					CatenaryPowered = this.CatenaryGroup.Powered;
				}
			} 
		}
		public bool CatenaryPowered 
		
		{ 
			get {
				return catenaryPowered;
			} internal set {
				// a little redundant, but for safety
				catenaryPowered = value;
				// Even a direct power-on cannot power an earthed catenary.
				if (catenaryEarthed)
				{
					catenaryPowered = false;
				}
			} 
		}
		/// <summary>
		/// Earths the catenary on this track if it has any
		/// </summary>
		public void Earth()
		{
			// Earthing a track with no catenary does nothing and writes no console message.
			if (HasCatenary)
			{
				CatenaryEarthed = true;
				if (simulation.Console != null)
				{
					simulation.Console.Write("Earthed catenary on track " + Description + ".", Severity.Debug);
				}
			}
		}
		/// <summary>
		/// Unearths the catenary on this track if it has any
		/// </summary>
		public void Unearth()
		{
			if (HasCatenary)
			{
				CatenaryEarthed = false;
				if (simulation.Console != null)
				{
					simulation.Console.Write("Earthing removed on catenary on track " + Description + ".", Severity.Debug);
				}
			}
		}
		/// <summary>
		/// Disables power to this track's catenary
		/// </summary>
		public void DisableCatenary()
		{
			this.CatenaryPowered = false;
		}
		/// <summary>
		/// Enables power to this track's catenary
		/// </summary>
		public void EnableCatenary()
		{
			this.CatenaryPowered = true;
		}
		public Platform Platform { get { return platform; } set { platform = value; } }
		public bool HasPlatform { get { return platform != null; } }

		public BridgeItem Bridge { get { return bridge; } set { bridge = value; } }

		public bool HasBridge
		{
			get
			{
				if (Bridge != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool SpawningDisabled { get { return spawningDisabled; } set { spawningDisabled = value; } }

		public string FriendlyName { get { return friendlyName; } set {friendlyName = value; } }
		public string NearestSignal { get { return nearestSignal; } set { nearestSignal = value; } }

		public CatenaryGroup CatenaryGroup { get { return catenaryGroup; } set { catenaryGroup = value; } }

		public VisibilityGroup VisibilityGroup { get { return visibilityGroup; } set { visibilityGroup = value; } }

		public Section BlockSection { get { return blockSection; } set { blockSection = value; } }
		#region Public interface
		/// <summary>
		/// Enum that describes possible states of a track
		/// </summary>
		public enum State { Default, Occupied, Edit}
        /// <summary>
        /// override for toString.
        /// </summary>
        /// <returns>the track's description.</returns>
        public override string ToString()
        {
            return this.Description;
        }
		/// <summary>
		/// To get notified when occupancy changes
		/// </summary>
		public event OnTrackOccupationChange onOccupationChange { add { occupationChangeHandlers += value; } remove { occupationChangeHandlers -= value; } }
		public Direction direction { get { return this.direction_; } set { this.direction_ = value; } }
		/// <summary>
		/// Fired when the track becomes occupied
		/// </summary>
		public event OnTrackOccupy OnOccupy { add { occupyHandlers += value; } remove { occupyHandlers -= value; } }
		/// <summary>
		/// Fired when the track becomes unoccupied
		/// </summary>
		public event OnTrackOccupy OnDeoccupy { add { deoccupyHandlers += value; } remove { deoccupyHandlers -= value; } }
		/// <summary>
		/// To get notified when this track is no longer part of a route
		/// </summary>
		public event OnTrackDeRoute OnDeRoute { add { deRouteHandlers += value; } remove { deRouteHandlers -= value; } }
		/// <summary>
		/// To get notified when this track becomes part of a route
		/// </summary>
		public event OnTrackRoute OnRoute { add { routeHandlers += value; } remove { routeHandlers -= value; } }
		public bool IsBlockSection { get { return isBlockSection; } set { isBlockSection = value; } }
		public int RatedSpeed { get { return ratedSpeed; } }
		/// <summary>
		/// Get a string description of the linked switches
		/// </summary>
		public string LinkedSwitches
		{
			get
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				// Gives an empty string if linksToSwitches is null; each name is
				// followed by a space, so a non-empty result ends in a trailing space.
				if (linksToSwitches != null)
				{
					foreach (string item in linksToSwitches)
					{
						builder.Append(item + " ");
					}
				}
				return builder.ToString();
			}
		}
		/// <summary>
		/// The name of the track that should be the result of a scan in the right direction
		/// </summary>
		public string HeadedTowardsRight { get { return headedTowardsRight; } set { headedTowardsRight = value; } }
		/// <summary>
		/// The name of the track that should be the result of a scan in the left direction
		/// </summary>
		public string HeadedTowardsLeft { get { return headedTowardsLeft; } set { headedTowardsLeft = value; } }

		/// <summary>
		/// Whether the working is currently set as wrong line to this track or not.
		/// </summary>
		public bool WrongLineWorkingIsActive { get { return wrongLineWorkingIsActive; } set { wrongLineWorkingIsActive = value; } }

		#endregion
		#region Constructors
		/// <summary>
		/// Create a track
		/// </summary>
		/// <param name="location">The Location in the tablet the track should be displayed at</param>
		/// <param name="type">boundary, interior or spawn point</param>
		/// <param name="length">The length in meters</param>
		/// <param name="maxSpeed">The maximum speed allowed on the track in kph</param>
		/// <param name="left">The left signal or null</param>
		/// <param name="right">The right signal or null</param>
		/// <param name="description">Track's display description</param>
		/// <param name="linksToSwitches">The switches that can throw it</param>
		/// <param name="linkstoMirrors">Mirrors that mirror this track</param> 
		/// <param name="spawnDirection">The direction that newly-spawned trains should face.</param>
		public Track(Point location, Track.Type type, int length, int maxSpeed, Signal left, Signal right, string description, string[] linksToSwitches,string[] linkstoMirrors, Direction spawnDirection, string headedTowardsLeft, string headedTowardsRight)
		{
			this.location = location;
			this.type = type;
			this.length = length;
			this.maxSpeed = maxSpeed;
			this.ratedSpeed = maxSpeed;
			// The constructor value is kept as the ceiling that switch speed limits can lower
			// MaxSpeed beneath but never raise it above.
			this.storedMaxSpeed = maxSpeed;
			this.left = left;
			this.right = right;
			this.description = description;
			// linkstoMirrors is accepted but not stored here.
			this.linksToSwitches = linksToSwitches;
			this.spawnDirection = spawnDirection;
			this.mirrors = new List<Mirror>();
			direction = Direction.Neutral;
			occupation = 0;
			flanks = new List<Switch>();
			switches = new List<Switch>();
			HeadedTowardsLeft = headedTowardsLeft;
			HeadedTowardsRight = headedTowardsRight;
		}
		#endregion
		/// <summary>
		/// Clear the flank switches list
		/// </summary>
		public void ClearFlankSwitches()
		{
			flanks.Clear();
		}
		/// <summary>
		/// Add a flank switch, used by solvers to register flanked switches
		/// </summary>
		public void AddFlankSwitch(Switch flank)
		{
			if (!flanks.Contains(flank))
			{
				flanks.Add(flank);
			}
		}
		/// <summary>
		/// Add an array of flank switches, the signalling solver might find a crosover to consist of two tracks flanked by the same switche, in which case it will call this method
		/// </summary>
		/// <param name="flanks">The array of flank switches</param>
		public void AddFlankSwitch(Switch[] flanks)
		{
			foreach (Switch item in flanks)
			{
				if (!this.flanks.Contains(item))
				{
					this.flanks.Add(item);
				}
			}
		}
		/// <summary>
		/// The track's type
		/// </summary>
		public Type TrackType { get { return type; } }
		public int MaxSpeed { get { return maxSpeed; } set { maxSpeed = value; } }
		public State PanelState
		{
			get
			{
				// Edit wins over occupation, so a track in edit shows as Edit even while occupied
				// or short-cut.
				if (edit == true)
				{
					return State.Edit;
				}
				else if (occupation > 0 || ShortCutPlaced == true)
				{
					return State.Occupied;
				}
				else
				{
					return State.Default;
				}
			}
		}
		public Signal LeftSignal { get { return left; } set { left = value; } }
		public Signal RightSignal { get { return right; } set { right = value; } }
		public Point Location { get { return location; } }
		public int Length { get { return length; } }
		public string Description { get { return description; } }
		/// <summary>
		/// Deoccupy the track, decrements occupation.
		/// </summary>
		public void Deoccupy() 
		{
			if (occupation > 0)
			{
                bool emptiesTrack = false;
                // The check runs before the decrement, so it is true exactly when this call
                // empties the track.
                if (occupation == 1) { emptiesTrack = true; }
				occupation--;
				if (occupationChangeHandlers != null)
				{
                    occupationChangeHandlers(this);
				}
				if (occupation == 0)
				{
					// Switch route counters drop only on the deoccupation that empties the track.
					SwitchRouteDecrement();
					if (linksToSwitches != null)
					{
						foreach (string item in this.linksToSwitches)
						{
							// The lookup result is used unchecked here, so every linked switch
							// name must resolve to a switch.
							Switch sw = simulation.SwitchByName(item);
							sw.LinkedTrackOccupied = false;
						}
					}

                    if (emptiesTrack)
                    {
                        // Only a deoccupation that empties the track releases one route claim;
                        // partial deoccupations leave RouteCount alone.
                        RouteCount -= 1;
                    }
					onDeocc(new System.EventArgs());
				}
			}
		}

        /// <summary>
        /// Has the signal selection safety (short cut) relay been activated.
        /// </summary>
        public bool ShortCutPlaced { get { return shortCutPlaced; } internal set { shortCutPlaced = value; } }

        /// <summary>
        /// Set the signal selection safety (short cut) relay to on - this ensures that track appears occupied even if it is not, and blocks any 
        /// further train movement onto this track until the relay has been disconnected.
        /// </summary>
        public void PlaceShortCut()
        {
            this.ShortCutPlaced = true;
        }

        /// <summary>
        /// Remove the signal selection safety (short cut) relay.
        /// </summary>
        public void RemoveShortCut()
        {
            this.ShortCutPlaced = false;
        }

        /// <summary>
        /// True if a possession has been given on this track
        /// </summary>
        public bool PossessionGiven
        {
            get { return possessionGiven; }
            set { possessionGiven = value; }
        }

		/// <summary>
		/// True if this track is occupied by a train or a shortcut has been placed upon it, false otherwise.
		/// </summary>
		public bool Occupied { get { return ShortCutPlaced || occupation > 0; } }

      
        /// <summary>
        /// Returns the section next to this track in the given direction of travel.
        /// </summary>
        /// <param name="Direction">The current direction of travel</param>
        /// <returns>The section or null.</returns>
        public Section NextSection(RenviRen.Direction Direction)
        {
            Section result = null;
            if (Direction == RenviRen.Direction.Left && sectionLeft != null)
            {
                result = sectionLeft;
            }
            if (Direction == RenviRen.Direction.Right && sectionRight != null)
            {
                result = sectionRight;
            }
            return result;
        }

        /// <summary>
        /// The track on the left
        /// </summary>
        public Track Left { get { return leftTrack; } set { leftTrack = value; } }

        /// <summary>
        /// The track on the right
        /// </summary>
        public Track Right { get { return rightTrack; } set { rightTrack = value; } }

        /// <summary>
        /// Returns true if there is a next track in the specified direction
        /// </summary>
        /// <param name="Direction">The direction</param>
        /// <returns>True if there is a next across that direction, false otherwise</returns>
        public bool HasNext(Vehicles.Direction Direction)
        {
            bool result = false;
            if (Direction == Vehicles.Direction.Right)
            {
                result = Right != null;
            }
            else
            {
                result = Left != null;
            }
            return result;
        }
        /// <summary>
        /// Returns the next track in the direction specified.
        /// </summary>
        /// <param name="Direction">The specified direction</param>
        /// <returns>The track or null</returns>
        public Track Next(RenviRen.Vehicles.Direction Direction)
        {
            Track result = null;
            if (Direction == Vehicles.Direction.Right)
            {
                result = Right;
            }
            else
            {
                result = Left;
            }
            return result;
        }

        /// <summary>
        /// Set the next track in the direction specified
        /// </summary>
        /// <param name="next">The next track</param>
        /// <param name="Direction">The direction tracks are to be connected across</param>
        public void SetNext(Track next, Vehicles.Direction Direction)
        {
            if (Direction == Vehicles.Direction.Right)
            {
                Right = next;
            }
            else
            {
                Left = next;
            }
        }

        /// <summary>
        /// also inform StartSignal of this occupation, if any
        /// </summary>
        void InformStartSignal()
        {
            if (onFirstTrackOccupy != null)
            {
                this.onFirstTrackOccupy.Invoke(this.StartSignal);
            }
            if (this.onNonFirstTrackOccupy != null)
            {
                this.onNonFirstTrackOccupy.Invoke(this.simulation, this.StartSignal, this);
            }
        }
        void LockLinkedSwitches()
        {
            // lock switches if needed
            if (linksToSwitches != null)
            {
                foreach (string item in this.linksToSwitches)
                {
                    Switch sw = simulation.SwitchByName(item);
                    if (sw != null)
                    {
                        sw.Route += 1;
                    }
                }
            }
        }


        /// <summary>
        /// Put this track in an edit state
        /// </summary>
        public bool Edit
        {
            get { return edit; }
            set { edit = value; }
        }

        /// <summary>
        /// Occupy the track, increment the occupation counter, fire event, lock switches if needed.
        /// </summary>
        /// <remarks>For purposes of route locking, only the first occupation prevents switch movement, and a train passes through this track registering at least too occupations - entering and leaving the track - that would cause an early unlocking. To prevent this, routing knows to decrement the route counter only when one train has fully passed through the track.</remarks>
        public void Occupy()
        {
            // Occupation saturates at Int32.MaxValue; extra calls past that are ignored and raise
            // no event.
            if (occupation < Int32.MaxValue)
            {
                occupation++;
                if (occupationChangeHandlers != null)
                {
                    occupationChangeHandlers(this);
                }
                // Entry events and switch occupancy flags fire only on the 0 to 1 transition;
                // further occupations just raise the count.
                if (occupation == 1)
                {
                    onOcc(new EventArgs());
                    // lock switches if needed
                    if (linksToSwitches != null)
                    {
                        foreach (string item in this.linksToSwitches)
                        {
                            Switch sw = simulation.SwitchByName(item);
                            // As in Deoccupy, an unknown switch name would throw here.
                            sw.LinkedTrackOccupied = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The signal on this track, null if none
        /// </summary>
        public Signal StartSignal
        {
            get { return signal; }
            set { signal = value; }
        }

        protected virtual void onOcc(EventArgs e)
		{
            if (occupyHandlers != null)
            {
                occupyHandlers(this, e);
            }
            InformStartSignal();
            // Switch route counters go up only when no route is set on the track; a routed track
            // leaves locking to the route.
            if (route == null)
            {
                LockLinkedSwitches();
            }
            if (sectionLeft != null) { sectionLeft.OccupationChanged(); }
            if (sectionRight != null) { sectionRight.OccupationChanged(); }
        }
        protected virtual void onDeocc(EventArgs e)
        {
            if (deoccupyHandlers != null)
            {
                deoccupyHandlers(this, e);
            }
            if (sectionLeft != null) { sectionLeft.OccupationChanged(); }
            if (sectionRight != null) { sectionRight.OccupationChanged(); }
            UnlockFlanks();

            // With no left neighbour, this looks left, so HasNext is false and nothing is reset;
            // otherwise it looks right.
            var direction = this.Left == null ? Vehicles.Direction.Left : Vehicles.Direction.Right;
            if (this.HasNext(direction))
            {
                var nextTrack = this.Next(direction);
                if (nextTrack.TrackType == Type.Boundary)
                {
                    // A boundary track claimed by a single route has its direction set back to
                    // neutral once the train leaves this track.
                    if (nextTrack.RouteCount == 1)
                    {
                        nextTrack.direction = Direction.Neutral;
                    }
                }
            }
        }
        /// <summary>
        /// Every flank registered since the last clear gives back one route count, then the list
        /// empties, so each flank is released once per clearing.
        /// </summary>
        void UnlockFlanks()
        {
            // unlock flank switches
            foreach (var item in flanks)
            {
                item.Route -= 1;
            }
            flanks.Clear();
        }
        void SwitchRouteDecrement()
        {
            // decrement route counter of linked switches
            if (linksToSwitches != null)
            {
                foreach (string item in this.linksToSwitches)
                {
                    Switch sw = simulation.SwitchByName(item);
                    if (sw != null)
                    {
                        sw.Route -= 1;
                    }
                }
            }
        }
        /// <summary>
        /// Get and set route counter
        /// </summary>
        public int RouteCount
        {
            get { return routeCount; }
            set
            {
                // Only 1 to 0 raises DeRoute and resets direction, and only 0 to 1 raises Route;
                // jumps such as 2 to 0 or 0 to 2 raise neither.
                if (value == 0 && routeCount == 1)
                {
                    routeCount = value;
                    direction = Direction.Neutral;
                    DeRoute();
                }
                else if (value == 1 && routeCount == 0)
                {
                    routeCount = value;
                    Route();
                }
                else if (value < 0)
                {
                    routeCount = 0;
                }
                else
                {
                    routeCount = value;
                }
                // Unreachable after the branches above, since every path leaves routeCount at zero
                // or more.
                if (routeCount < 0)
                {
                    RouteCount = 0;
                }
            }
        }
        #region SerializationInterface
        /// <summary>
        /// Override derived event to allow for unrouting
        /// </summary>
        protected virtual void DeRoute()
        {
            if (deRouteHandlers != null)
            {
                deRouteHandlers(this, new EventArgs());
            }
        }
        /// <summary>
        /// Override derived event to allow for routing
        /// </summary>
        protected virtual void Route()
        {
            if (routeHandlers != null)
            {
                routeHandlers(this, new EventArgs());
            }
        }

        /// <summary>
        /// ISerializable member to serialize this
        /// </summary>
        /// <param name="info">SerializationInfo added to</param>
        /// <param name="context">The streaming context to use</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Location", location);
            info.AddValue("Type", type);
            info.AddValue("Length", length);
            info.AddValue("MaxSpeed", maxSpeed);
            info.AddValue("Description", description);
            info.AddValue("Direction", direction_);
            info.AddValue("Occupation", occupation);
            info.AddValue("Routes", routeCount);
        }
        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info">SerializationInfo to read from</param>
        /// <param name="context">The StreamingContext to use</param>
        protected Track(SerializationInfo info, StreamingContext context)
        {
            location = (Point)info.GetValue("Location", typeof(Point));
            type = (Type)info.GetValue("Type", typeof(Type));
            length = (int)info.GetValue("Length", typeof(int));
            maxSpeed = (int)info.GetValue("MaxSpeed", typeof(int));
            storedMaxSpeed = maxSpeed;
            flanks = new List<Switch>();
            switches = new List<Switch>();
            mirrors = new List<Mirror>();
            description = (string)info.GetValue("Description", typeof(string));
            // Read back as int and cast to Direction, matching the enum stored under "Direction".
            direction = (Direction)info.GetValue("Direction", typeof(int));
            occupation = (int)info.GetValue("Occupation", typeof(int));
            // Assigns the field directly so loading raises no Route or DeRoute event.
            routeCount = (int)info.GetValue("Routes", typeof(int));
        }
        #endregion

        internal void AddLinkedSwitch(Switch sw)
        {
            this.switches.Add(sw);
            // Each call adds another handler, so linking the same switch twice makes it count
            // twice and recompute twice.
            sw.nonStaticChangeRealLife += new SwitchStateRealLifeChange(sw_nonStaticChangeRealLife);
        }

        void sw_nonStaticChangeRealLife(object sender, SwitchStateChangeArgs e)
        {
            ComputeLowestLinkedSwitchSpeed();
        }

        /// <summary>
        /// Computes the lowest speed limit of all linked switches and sets the track speed accordingly.
        /// </summary>
        private void ComputeLowestLinkedSwitchSpeed()
        {
            // With no linked switches this stays Int32.MaxValue, so the track falls back to its
            // constructor speed.
            int leastMaxSpeed = Int32.MaxValue;
            foreach (Switch sw in this.switches)
            {
                if (leastMaxSpeed > sw.MaxSpeed)
                {
                    leastMaxSpeed = sw.MaxSpeed;
                }
            }
            // Example: switches limited to 40 and 60 on a 80 track give 40; a switch at 100 still
            // leaves 80.
            this.MaxSpeed = System.Math.Min(leastMaxSpeed, storedMaxSpeed);
        }

        internal Signal Signal(Vehicles.Direction CurrentDirection)
        {
            Signal result = null;
            // Neutral or any other direction gives null.
            switch (CurrentDirection)
            {
                case Vehicles.Direction.Left:
                    result = LeftSignal;
                    break;
                case Vehicles.Direction.Right:
                    result = RightSignal;
                    break;
            }
            return result;
        }

        internal Section Section(Vehicles.Direction CurrentDirection)
        {
            Section result = null;
            switch (CurrentDirection)
            {
                case Vehicles.Direction.Left:
                    result = sectionLeft;
                    break;
                case Vehicles.Direction.Right:
                    result = sectionRight;
                    break;
            }
            return result;
        }

		/// <summary>
		/// A value type, so each Mirror in the list is a copy; changing a fetched item does not
		/// change the list.
		/// </summary>
		internal struct Mirror
		{
			internal Point location;
			internal MirrorType type;
        }
        /// <summary>
        /// Adds a linear mirror to this track at the coordinates specified
        /// </summary>
        internal void AddMirror(MirrorType mirrorType, int x, int y)
        {
            Mirror mirror = new Mirror();
            mirror.location = new Point(x, y);
            mirror.type = mirrorType;
            this.mirrors.Add(mirror);
        }

        /// <summary>
        /// Describes the type of a mirror
        /// </summary>
        public enum MirrorType { Normal = 0, Reverse, PositionAgnostic }
    }
}
