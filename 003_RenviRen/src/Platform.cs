/*
 * One platform of a station: its number, group name, preferred stopping end and the distances to
 * the nearest signals on either side. The Category and Description attributes group and describe
 * these properties in a property grid. A platform is linked to a track by AssignPlatformToTrack,
 * and it shows itself as the station followed by its number.
 */
using Common.Helpers;
using RenviRen.Simulation;
using RenviRen.Comm;
using System.ComponentModel;
using System.Drawing.Design;

namespace RenviRen
{
	public class Platform
	{
		#region attrs
		/// <summary>
		/// Static, so one simulation is shared by every platform.
		/// </summary>
		private static Sim simulation;
		private string station;
		private int number;
		private string publicString;
		private PreferredPlatformStop preferredStop;
		private int distanceSignalLeft;
		private int distanceSignalRight;
		private string name;
		#endregion
		#region get/set
		public static Sim Simulation
		{
			get
			{
				return simulation;
			}
			set
			{
				simulation = value;
			}
		}

		public string Station
		{
			get
			{
				return this.station;
			}
			set
			{
				this.station = value;
			}
		}
		
		[Category("Properties"), Description("This number is unique to " + 
			"the station.")]
		public int Number
		{
			get
			{
				return this.number;
			}
			set
			{
				this.number = value;
			}
		}
		
		[Description("The name of the platform.  Other platforms may belong " + 
			"to the same group, and as such may have the same name.")]
		[Category("Properties")]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Built on first read and then cached, so later changes to Station or Number do not reach
		/// ToString; a station "Central" with Number 2 gives "Central 2".
		/// </summary>
		private string PublicString
		{
			get
			{
				if (this.publicString == null)
				{
					this.publicString = this.station   + " " + 
						this.Number.ToString();
				}
				return this.publicString;
			}
		}

		[Description("The distance, in meters, of the left edge of the " + 
			"platform and nearest signal to the left of the platform.")]
		[Category("Properties")]
		public int DistanceSignalLeft 
		{
			get { return this.distanceSignalLeft; }
			set { this.distanceSignalLeft = value; }
		}

		[Category("Properties")]
		[Description("The distance, in meters, of the right edge of the " + 
			"platform and nearest signal to the right of the platform.")]
		public int DistanceSignalRight 
		{
			get { return this.distanceSignalRight; }
			set { this.distanceSignalRight = value; }
		}


		[Description("The preferred stopping location, either R (right) L " + 
			"(left). ")]
		[Category("Properties")]
		public PreferredPlatformStop PreferredStop
		{
			get { return this.preferredStop; }
			set { this.preferredStop = value; }
		}
		#endregion
		#region constructor
		public Platform(string station, string name, int platformNumber, 
			PreferredPlatformStop preferredStop, int distanceSignalLeft, 
			int distanceSignalRight)
		{	
			this.Station = station;	
			this.Name = name;
			this.Number = platformNumber;	
			this.PreferredStop = preferredStop;
			this.DistanceSignalLeft = distanceSignalLeft;
			this.DistanceSignalRight = distanceSignalRight;
		}
		#endregion
		#region public
		/// <summary>
		/// Only the track side of the link is set; this platform keeps no list of its tracks.
		/// </summary>
		public void AssignPlatformToTrack(Track track)
		{
			track.Platform = this;
		}
		public override string ToString()
		{
			return this.PublicString;
		}
		#endregion
	}
}
