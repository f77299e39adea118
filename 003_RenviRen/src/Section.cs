/*
 * Models a block section made of two boundary tracks and a chain of interior tracks that it
 * creates and registers with the simulation. It keeps a direction flag, two direction lights and,
 * for master sections, a visual button direction in step with occupancy and routes. Route and
 * deroute events on the boundaries, and occupy and deoccupy events on the interior tracks, feed
 * StatusChanged and the section's own events. A section counts as locked while any of its tracks
 * is occupied or either boundary has a route set, and locking decides whether a master button may
 * move the flag. FirstTrack and NextTrack let vehicles walk through the interior tracks in either
 * direction.
 */
using System.Collections.Generic;
using System.Drawing;
using Common.Debug;
using RenviRen.Comm;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace RenviRen
{
	public class Section
	{
		private Type type;
		private int length;
		private int maxSpeed;
		private Symmetry symmetry;
		private Track left;
		private Track right;
		private string id;
		private string description;
		private Point leftLightLocation;
		private Point rightLightLocation;
		private Point buttonLocation;
		private SectionLightState leftLight;
		private SectionLightState rightLight;
		private Point trackLightLocation;
		private Direction defaultDirection;

		/// <summary>
		/// Direction the master button shows. While the section is locked it can differ from
		/// directionFlag. It starts at Left, so the constructor's VisualDirection assignment raises
		/// events only when the default is not Left.
		/// </summary>
		private Direction visualDirection = Direction.Left;
		/// <summary>
		/// Effective direction, changed only through the DirectionFlag setter, whose rules depend
		/// on the section type.
		/// </summary>
		private Direction directionFlag;
		private CallForTrains callForTrains;
		private Sim simulation;
		/// <summary>
		/// Interior tracks in walking order: index 0 is entered first when running Right, and the
		/// last index first when running Left.
		/// </summary>
		private List<Track> tracks;

		public event OnSectionDirectionLeftChange onSectionDirectionLeftChange;
		public event OnSectionDirectionRightChange onSectionDirectionRightChange;
		public event OnSectionOccupy onSectionOccupy;
		public event OnSectionDeoccupy onSectionDeoccupy;
		public event OnSectionDirectionChange onDirectionChange;
		public event OnMasterButtonChange onMasterButtonChange;
		public event OnMasterSound onMasterSound;

		private string shortDesc;

		public string ShortDescription
		{
			get { return shortDesc; }
			set { shortDesc = value; }
		}

		public CallForTrains CallInForTrains
		{
			get { return callForTrains; }
			set { callForTrains = value; }
		}

		public Section(Type type, int length, int maxSpeed, int count, Symmetry symmetry, Track left, string id,
			Track right, string description, string shortDesc, Point leftLight, Point rightLight, Point button,
			Point trackLightLocation, Direction defaultDirection, OnMasterButtonChange onMasterButtonChange, Sim simulation)
		{
			this.type = type;
			this.length = length;
			this.maxSpeed = maxSpeed;
			this.symmetry = symmetry;
			this.left = left;
			this.right = right;
			this.id = id;
			this.description = description;
			this.leftLightLocation = leftLight;
			this.rightLightLocation = rightLight;
			this.buttonLocation = button;
			this.trackLightLocation = trackLightLocation;
			this.leftLight = SectionLightState.Off;
			this.rightLight = SectionLightState.Off;
			this.shortDesc = shortDesc;
			this.simulation = simulation;
			
			// A route set or cleared over either boundary re-evaluates the section through
			// StatusChanged.
			this.left.OnDeRoute += new OnTrackDeRoute(t_OnDeRoute);
			this.left.OnRoute += new OnTrackRoute(t_OnRoute);
			this.right.OnDeRoute += new OnTrackDeRoute(t_OnDeRoute);
			this.right.OnRoute += new OnTrackRoute(t_OnRoute);
			tracks = new List<Track>();
			for (int i = 0; i < count; i++)
			{
				// Interior tracks get no location (-1,-1) and no neighbours, and the name passed
				// is the description plus the index. For example, description A with count 3 gives
				// A_0, A_1 and A_2.
				Track t = new Track(new Point(-1, -1), Track.Type.Interior, length, maxSpeed, null, null,
					description + "_" + i.ToString(), null, null, Direction.Neutral, null, null);
				t.IsBlockSection = true;
				t.BlockSection = this;
				// Driver calls from inside the section name it by this in their TRACK macro.
				t.FriendlyName = description;
				t.simulation = this.simulation;
				t.OnOccupy += new OnTrackOccupy(track_OnOccupy);
				t.OnDeoccupy += new OnTrackOccupy(track_OnDeoccupy);
				tracks.Add(t);
				simulation.tracks.Add(t);
				// Each interior track goes into both the simulation's track list and its lookup,
				// keyed by the track's Description.
				simulation.trackHashed.Add(t.Description, t);
			}
			// A passive section keeps the default value of defaultDirection and never receives the
			// master-button handler passed in.
			if (type != Type.Passive)
			{
				this.defaultDirection = defaultDirection;
				this.onMasterButtonChange += onMasterButtonChange;
			}
			if (this.type == Type.Master)
			{
				// This runs before the DirectionFlag assignment below. For a master section whose
				// default is not Left, the flag is first pushed through VisualDirection and then
				// set again directly.
				this.VisualDirection = defaultDirection;
			}
			this.DirectionFlag = defaultDirection;
		}

		private CommSystem commSystem;

		public CommSystem commsystem
		{
			get { return commSystem; }
			set { commSystem = value; }
		}

		/// <summary>
		/// Re-raises the master-button event so listeners can refresh a master section; other types
		/// raise nothing here.
		/// </summary>
		public void Update()
		{
			if (this.SectionType == Type.Master)
			{
				onMasterChange(new System.EventArgs());
			}
		}

		public string LockedString
		{
			get
			{
				if (Locked)
				{
					return "Locked";
				}
				else return "Unlocked";
			}
		}

		public bool IsSectionOccupied
		{ get { return (this.LeftOcc || this.RightOcc || this.Occupied); } }

		public bool IsRouteSetIntoSection
		{ get { return (this.left.RouteCount > 0 || this.right.RouteCount > 0); } }

		public bool Locked
		{
			get
			{
				// Equals IsSectionOccupied or IsRouteSetIntoSection. For example, a single route
				// set into the left boundary locks an otherwise empty section.
				return (this.LeftOcc || this.RightOcc || this.Occupied || (this.left.RouteCount > 0 || this.right.RouteCount > 0));
			}
		}

		public Point TrackLightLocation
		{
			get
			{
				return trackLightLocation;
			}
			set { trackLightLocation = value; }
		}

		private void track_OnDeoccupy(object sender, System.EventArgs e)
		{
			// The section deoccupy event is raised only once the last occupied interior track
			// clears. Occupy, by contrast, is raised each time any interior track becomes
			// occupied.
			if (!Occupied)
			{
				onDeoccupy(new System.EventArgs());
			}
		}

		private void track_OnOccupy(object sender, System.EventArgs e)
		{
			onOccupy(new System.EventArgs());
		}

		private void t_OnDeRoute(object sender, System.EventArgs e)
		{
			StatusChanged();
		}
		
		private void t_OnRoute(object sender, System.EventArgs e)
		{
			StatusChanged();
		}

		public Sim Simulation
		{
			get { return simulation; }
			set { simulation = value; }
		}

		public Direction DirectionFlag
		{
			get { return directionFlag; }
			set
			{
				// Setting Neutral clears wrong line working on both boundaries, whatever the
				// section type.
				if (value == Direction.Neutral)
				{
					if (left.WrongLineWorkingIsActive)
					{
						left.WrongLineWorkingIsActive = false;
					}
					if (right.WrongLineWorkingIsActive)
					{
						right.WrongLineWorkingIsActive = false;
					}
				}
				// Passive and cooperative sections drive the two lights, and the flag b allows at
				// most one light to switch on per set. Example: going from Left to Right with the
				// left light on turns the right light on, then turns the left light off, raising
				// both side events.
				if (type == Type.Passive || type == Type.Cooperative)
				{
					bool b = false;
					Direction oldDirection = directionFlag;
					directionFlag = value;

					if (leftLight == SectionLightState.Off)
					{
						if (oldDirection == Direction.Neutral || oldDirection == Direction.Right)
						{
							if (directionFlag == Direction.Left && !b)
							{
								leftLight = SectionLightState.On;
								onDirectionLeftChange(new System.EventArgs());
								b = true;
							}
						}
					}

					if (rightLight == SectionLightState.Off)
					{
						if (oldDirection == Direction.Neutral || oldDirection == Direction.Left)
						{
							if (directionFlag == Direction.Right && !b)
							{
								rightLight = SectionLightState.On;
								onDirectionRightChange(new System.EventArgs());
								b = true;
							}
						}
					}

					// The clearing branches run whether or not a light was switched on above, so a
					// direct change from one side to the other clears the old light.
					if (leftLight == SectionLightState.On && oldDirection == Direction.Left && directionFlag != oldDirection)
					{
						leftLight = SectionLightState.Off;
						onDirectionLeftChange(new System.EventArgs());
					}

					if (rightLight == SectionLightState.On && oldDirection == Direction.Right && directionFlag != oldDirection)
					{
						rightLight = SectionLightState.Off;
						onDirectionRightChange(new System.EventArgs());
					}
				}
				// A master section accepts any value while unlocked, but while locked it can only
				// be returned to Neutral. Normal and wrong line working sections do not store the
				// value in this setter.
				if (type == Type.Master)
				{
					if (!Locked)
					{
						directionFlag = value;
						if (Simulation.Console != null)
						{
							Simulation.Console.Write("Master button set to " + directionFlag.ToString() + ".",
								Severity.Information);
						}
						onMasterChange(new System.EventArgs());
					}
					else if (value == Direction.Neutral)
					{
						// A locked master already at Neutral logs and raises nothing.
						if (value != directionFlag)
						{
							directionFlag = value;
							if (Simulation.Console != null)
							{
								Simulation.Console.Write("Master button set to " + directionFlag.ToString() + ".",
									Severity.Information);
							}
							onMasterChange(new System.EventArgs());
						}
					}
				}
			}
		}

		public Direction VisualDirection
		{
			get
			{
				return visualDirection;
			}
			internal set
			{
				// Events fire only on an actual change. While the section is locked, only the
				// shown direction moves; StatusChanged copies it into DirectionFlag for a master
				// section once it unlocks.
				if (visualDirection != value)
				{
					visualDirection = value;
					if (!Locked)
					{
						DirectionFlag = value;
					}
					if (Simulation.Console != null)
					{
						Simulation.Console.Write("Master button Visual Direction set to " + visualDirection.ToString() + ".", Severity.Information);
					}
					onMasterChange(new System.EventArgs());
					// The sound event follows only visual changes, not changes made through
					// DirectionFlag alone.
					onMasterSoundEvent(new System.EventArgs());
				}
			}
		}

		public enum Type
		{
			Normal = 0,
			Master = 1,
			Cooperative = 2,
			Passive = 3,
			WrongLineWorking = 5,
		}

		public enum Symmetry
		{
			Symmetrical,
			AsymmetricalLeft,
			AsymmetricalRight,
			Single,
		}

		public Type SectionType
		{
			get { return type; }
			set { type = value; }
		}

		public int Length
		{
			get { return length; }
			set { length = value; }
		}

		public int MaxSpeed
		{
			get { return maxSpeed; }
			set { maxSpeed = value; }
		}

		public int Count
		{
			get
			{
				return tracks.Count;
			}
		}

		public Symmetry SymmetryType
		{
			get { return symmetry; }
			set { symmetry = value; }
		}

		public Track Left
		{
			get { return left; }
			set { left = value; }
		}

		public Track Right
		{
			get { return right; }
			set { right = value; }
		}

		public string ID
		{
			get { return id; }
			set { id = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public Point LeftLightLocation
		{
			get { return leftLightLocation; }
			set { leftLightLocation = value; }
		}

		public Point RightLightLocation
		{
			get { return rightLightLocation; }
			set { rightLightLocation = value; }
		}

		public Point ButtonLocation
		{
			get { return buttonLocation; }
			set { buttonLocation = value; }
		}

		public enum SectionLightState
		{
			On,
			Off,
		}

		public SectionLightState LeftLight
		{
			get
			{
				return leftLight;
			}
			set
			{
				leftLight = value;
			}
		}

		public SectionLightState RightLight
		{
			get
			{
				return rightLight;
			}
			set
			{
				rightLight = value;
			}
		}

		public enum CallForTrains
		{
			Never,
			Leftwards,
			RightWards
		}

		public override string ToString()
		{
			return Description;
		}

		public bool Occupied
		{
			get
			{
				// Checks interior tracks only; the boundary tracks are covered by LeftOcc and
				// RightOcc.
				bool b = false;
				foreach (Track track in tracks)
				{
					if (track.Occupied)
					{
						b = true;
						break;
					}
				}
				return b;
			}
		}

		internal Track FirstTrack(RenviRen.Vehicles.Direction CurrentDirection)
		{
			// Right enters at index 0, while Left and Neutral enter at the last index. With no
			// interior tracks, either index is out of range.
			if (CurrentDirection == Vehicles.Direction.Right)
			{
				return tracks[0];
			}
			else return tracks[tracks.Count - 1];
		}

		/// <summary>
		/// Walks from a boundary into the section, along the interior tracks, and out through the
		/// opposite boundary. The index arithmetic for Right runs towards higher indices, matching
		/// how FirstTrack enters the section. A track that is neither a boundary nor an
		/// interior track has index -1, so it yields tracks[0] when running right and Right when
		/// running left.
		/// </summary>
		internal Track NextTrack(Track track, RenviRen.Vehicles.Direction direction)
		{
			// With three interior tracks running Right, the walk is Right, tracks[0], tracks[1],
			// tracks[2], Left. Running Left, it is Left, tracks[2], tracks[1], tracks[0], Right.
			Track b = null;
			if (direction == Vehicles.Direction.Right)
			{
				if (track == this.Right)
				{
					b = this.FirstTrack(direction);
				}
				else if (this.Tracks.IndexOf(track) + 1 < this.Tracks.Count)
				{
					b = this.Tracks[this.Tracks.IndexOf(track) + 1];
				}
				else b = Left;
			}
			else
			{
				if (track == Left)
				{
					b = this.FirstTrack(direction);
				}
				else if (Tracks.IndexOf(track) - 1 >= 0)
				{
					b = Tracks[Tracks.IndexOf(track) - 1];
				}
				else
				{
					b = Right;
				}
			}
			return b;
		}

		public List<Track> Tracks
		{
			get
			{
				return tracks;
			}
		}

		public void OccupationChanged()
		{
			StatusChanged();
		}

		public void StatusChanged()
		{
			// Only an unlocked section is reset. A non-master with both boundaries neutral falls
			// back to its default if cooperative, or to Neutral otherwise; a master takes up its
			// visual direction.
			if (!Locked)
			{
				if (SectionType != Type.Master)
				{
					// If either boundary still has a direction, the non-master flag is left as it
					// is.
					if (Left.direction == Direction.Neutral && Right.direction == Direction.Neutral)
					{
						if (SectionType == Type.Cooperative)
						{
							DirectionFlag = defaultDirection;
						}
						else DirectionFlag = Direction.Neutral;
					}
				}
				else DirectionFlag = VisualDirection;
			}
			// The lock state is logged and the master event raised whether or not the section is
			// locked.
			if (Simulation.Console != null)
			{
				Simulation.Console.Write("Master button " + LockedString + ".", Severity.Information);
			}
			onMasterChange(new System.EventArgs());
		}

		public bool LeftOcc
		{
			get
			{
				// A missing left boundary counts as unoccupied.
				if (Left == null)
				{
					return false;
				}
				else return Left.Occupied;
			}
		}

		public bool RightOcc
		{
			get
			{
				// A missing right boundary counts as unoccupied.
				if (Right == null)
				{
					return false;
				}
				else return Right.Occupied;
			}
		}

		protected virtual void onDirectionLeftChange(System.EventArgs e)
		{
			if (onSectionDirectionLeftChange != null) onSectionDirectionLeftChange(this, e);
		}

		protected virtual void onDirectionRightChange(System.EventArgs e)
		{
			if (onSectionDirectionRightChange != null) onSectionDirectionRightChange(this, e);
		}

		protected virtual void onOccupy(System.EventArgs e)
		{
			if (onSectionOccupy != null) onSectionOccupy(this, e);
		}

		protected virtual void onDeoccupy(System.EventArgs e)
		{
			if (onSectionDeoccupy != null) onSectionDeoccupy(this, e);
		}

		protected virtual void onChangeDirectionFlag(System.EventArgs e)
		{
			if (onDirectionChange != null) onDirectionChange(this, e);
		}

		protected virtual void onMasterChange(System.EventArgs e)
		{
			// Non-passive sections receive the handler passed to the constructor through this
			// event.
			if (onMasterButtonChange != null) onMasterButtonChange(this, e);
		}

		protected virtual void onMasterSoundEvent(System.EventArgs e)
		{
			if (onMasterSound != null) onMasterSound(this, e);
		}

		public void AttemptFlip()
		{
			// Any direction other than Left, including Neutral, flips to Left.
			if (VisualDirection == Direction.Left)
			{
				VisualDirection = Direction.Right;
			}
			else
			{
				VisualDirection = Direction.Left;
			}
			// The log reports DirectionFlag, which stays unchanged while the section is locked, so
			// it can differ from the new visual direction.
			if (Simulation.Console != null)
			{
				Simulation.Console.Write("Master button direction set to " + DirectionFlag.ToString() + ".",
					Severity.Information);
			}
		}
	}
}
