/*
 * For one track, collects how much of it each other consist occupies, as a front/back pair in
 * track units. Each consist in the table other than self is checked against its On collection. The
 * track's position in that collection (first, last or middle) and the consist's direction pick
 * which end is clipped by its Distance and Length. Results are kept in Boundaries.
 */
using System;
using System.Collections;
using RenviRen.Vehicles;
using System.Drawing;
using RenviRen;
using System.Collections.Generic;
using Common.Debug;

namespace RenviRen
{
	public class Collision
	{
        private List<CollisionItem> trainBoundaries;
        public List<CollisionItem> Boundaries { get { return trainBoundaries; } }
		public Collision(Track track, Hashtable consists, Consist self)
		{
			trainBoundaries = new List<CollisionItem>();
			foreach (DictionaryEntry entry in consists)
			{
				Consist other = (Consist)entry.Value;
				if (other != self)
				{
					// -2 means the consist is not on this track; such pairs are skipped without a
					// report.
					float back = -2.0f, front = -2.0f;
					if (other.On.Contains(track))
					{
						// -1 means unset; a pair still holding -1 is reported as an error and not
						// added.
						back = -1.0f;
						front = -1.0f;
						if (other.On.Peek(other.On.Count - 1) == track)
						{
							if (other.CurrentDirection == Vehicles.Direction.Right)
							{
                                // E.g. Right, track.Length 100, On.Length 100, Distance 30, Length
                                // 20: back = 100 - (100 - 30 - 20) = 50.
                                back = (float)(track.Length - (float)(other.On.Length - other.Distance - other.Length));
							}
							else
							{
								front = (float)(other.On.Length - other.Distance - other.Length);
							}
						}
						else // not last track
						{
							if (other.CurrentDirection == Vehicles.Direction.Right)
							{
                                back = track.Length;
							}
							else
							{
								front = 0;
							}
						}
						if (other.On.Peek(0) == track)
						{
							if (other.CurrentDirection == Vehicles.Direction.Right)
							{
								front = (float)other.Distance;
							}
							else
							{
								back = (float)(other.On.Length - other.Distance - other.Length);
							}
						}
						else // not first track
						{
							if (other.CurrentDirection == Vehicles.Direction.Right)
							{
								front = 0;
							}
							else
							{
								back = track.Length;
							}
						}
					}
					// this train occupies this track somewhere between its entrance and exit
					CollisionItem item = new CollisionItem();
                    // X holds front and Y holds back.
                    PointF p = new PointF(front, back);
					item.p = p;
					item.consist = other;
                    item.track = track;
					if (front == -1.0f || back == -1.0f)
					{
						if (track.simulation != null && track.simulation.Console != null)
						{
							track.simulation.Console.Write("Collision report for train " + other.ID + " on track " + track.Description + " is incorrect - error in algorithm.", Severity.Error);
						}
					}
					else if (front != -2.0f && back != -2.0f)
					{
						trainBoundaries.Add(item);
					}
				}
			}
		}
	}
}
