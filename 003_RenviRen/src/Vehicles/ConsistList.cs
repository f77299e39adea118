/*
 * Keeps the simulation's consists in a hashtable keyed by string ID. Separately, it keeps
 * VehiclePhysics keyed by an integer type ID, filled from the TrainTypes table by
 * LoadConsistPhysics. Add registers a consist and places it on its spawn track. Couple checks that
 * two consists are stopped, of the same type and touching, and then AddCoupled builds one new
 * consist from their joined track queues, frees the track they share and puts the new consist in
 * place of both. Lookup, enumeration, array copy and random selection all read the same hashtable.
 */
using RenviRen.TimeTable;
using RenviRen.Vehicles;
using System;
using Common.Parsing;
using Common.Debug;
using System.Data.OleDb;
using System.Collections.Generic;

namespace RenviRen.Vehicles
{
    [System.Serializable()]
    public class ConsistList
    {
        /// <summary>
        ///Holds a list of all of the consists tracked by this class.
        /// </summary>
         private System.Collections.Hashtable consists;
        /// <summary>
        /// Physics records keyed by the ID column of TrainTypes. For each ID only the first record
        /// added is kept.
        /// </summary>
        private Dictionary<int, VehiclePhysics> consistPhysics;
        /// <summary>
        /// The simulation object for the current game.
        /// </summary>
        public RenviRen.Simulation.Sim simulation;

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown ID, unlike WithID,
        /// which returns null.
        /// </summary>
        public VehiclePhysics ConsistPhysics(int ID)
        {
            return consistPhysics[ID];
        }

        /// <summary>
        /// A duplicate ID is ignored silently and keeps the physics already stored.
        /// </summary>
        public void Add(VehiclePhysics physics, int ID)
        {
            if (!consistPhysics.ContainsKey(ID))
            {
               consistPhysics.Add(ID, physics);
            }
        }

        /// <summary>
        /// The contructor that initializes the consist class.
        /// </summary>
        public ConsistList(RenviRen.Simulation.Sim simulation)
        {
            this.simulation = simulation;
            this.consists = new System.Collections.Hashtable();
            this.consistPhysics = new Dictionary<int, VehiclePhysics>();
        }

        /// <summary>
        /// Returns null when no consist has this ID.
        /// </summary>
        public Consist WithID(string ID)
        {
            Consist result = null;
            if (this.consists.ContainsKey(ID))
                result = (Consist)this.consists[ID];
            return result;
        }

        /// <summary>
        /// Returns null, after a warning when a console exists, unless both speeds are exactly 0,
        /// the types match and InProximity finds a shared track.
        /// </summary>
        public Consist Couple(Consist A, Consist B, string newID, Direction newDirection)
        {
            Consist coupled = null;
            if (A.Speed == 0 && B.Speed == 0 && A.ConsistType == B.ConsistType)
            {
                Track currentTrack = null;
                if (this.InProximity(A, B, out currentTrack))
                {
                    // The lengths add and the speed limit takes the lower value. For example,
                    // lengths 100 and 60 with limits 120 and 80 give 160 and 80.
                    coupled = new Consist(simulation, A.ConsistType, newID, A.Length + B.Length, Math.Min(A.MaxTechAllowed, B.MaxTechAllowed),
                        newDirection, false, "Kwki", false);
                    // The new consist takes A's physics, and B's physics is dropped.
                    coupled.Physics = A.Physics as VehiclePhysics;
                    coupled.SpawnTrack = currentTrack;

                    AddCoupled(coupled, A, B);
                }
                else if (simulation.Console != null)
                    simulation.Console.Write("Trains are not in proximity.", Common.Debug.Severity.Warning);
            }
            else if (simulation.Console != null)
                simulation.Console.Write("Trains are not stopped.", Common.Debug.Severity.Warning);
            return coupled;
        }

        /// <summary>
        /// Take the two consists and coupled them on the corresponding tracks as per the coupled direction.
        /// </summary>
        /// <param name="coupled">The train that will result from this operation.</param>
        /// <param name="A">One of the two trains that will be coupled.</param>
        /// <param name="B">One of the two trains that will be coupled.</param>
        private void AddCoupled(Consist coupled, Consist A, Consist B)
        {
            // Each part is turned round when its direction differs from the new direction, before
            // the track queues are merged.
            if (coupled.CurrentDirection != A.CurrentDirection) A.InitiateReversal();
            if (coupled.CurrentDirection != B.CurrentDirection) B.InitiateReversal();
            ConsistQueue finalized = null;
            // The consist whose last track is the other's first goes first in the merge. A on
            // T1,T2 and B on T2,T3 gives Merge(A.On, B.On).
            if (A.On.Last == B.On.First)
            {
                finalized = ConsistQueue.Merge(A.On, B.On);
            }
            else if (B.On.Last == A.On.First)
            {
                finalized = ConsistQueue.Merge(B.On, A.On);
            }
            else if (simulation.Console != null)
                simulation.Console.Write("Coupling Error: Algorithm Problem", Severity.Debug);
            
            coupled.AttachTracks(finalized);
            // The same test picks which reference to the shared track is freed. When neither test
            // held, no track is freed.
            if (A.On.Last == B.On.First)
               A.On.Last.Deoccupy();
            else if (B.On.Last == A.On.First) 
                B.On.Last.Deoccupy();
            // Both parts are removed before the new entry is added, so newID may reuse A's or B's
            // ID without Hashtable.Add throwing. The new consist skips Add(Consist), so its spawn
            // track is not occupied or enqueued again here.
            consists.Remove(A.ID);
            consists.Remove(B.ID);
            consists.Add(coupled.ID, coupled);
        }

        /// <summary>
        /// Determines the difference between two doubles
        /// </summary>
        private double Diff(double a, double b)
        {
            return Math.Abs(a - b);
        }

        /// <summary>
        /// Returns true if the two consists are within the error void
        /// </summary>
        private bool InProximity(Consist A, Consist B, out Track newSpawnTrack)
        {
            // Each Collision is built from the track at position Count-1 of that consist's queue,
            // together with the whole consist table.
            Collision C_A = new Collision(A.On.Peek(A.On.Count-1), consists, A);
            Collision C_B = new Collision(B.On.Peek(B.On.Count-1), consists, B);
            bool found = false;
            newSpawnTrack = null;
            for (int i = 0; i < C_A.Boundaries.Count; i++)
            {
                CollisionItem refA = C_A.Boundaries[i];
                for (int j = 0; j < C_B.Boundaries.Count; j++)
                {
                    CollisionItem refB = C_B.Boundaries[j];
                    // A match needs the same track and ends within 1 unit: A's X against B's Y, or
                    // A's Y against B's X. For example, X 50.3 and Y 50.9 differ by 0.6 and match.
                    // The first match stops both loops.
                    if (refA.track == refB.track)
                    {
                        if (Diff(refA.p.X, refB.p.Y) < 1 || Diff(refA.p.Y, refB.p.X) < 1)
                        {
                            newSpawnTrack = refA.track;
                            found = true;
                            break;
                        }
                    }
                }
                if (found) break;
            }
            return found;
        }
        
        /// <summary>
        /// Converts the consists list to an enumerable array.
        /// </summary>
        public Consist[] ToArray()
        {
            // Values are copied in the hashtable's enumeration order, which the Hashtable class
            // does not define.
            Consist[] arr = new Consist[consists.Count];
            int incr = 0;
            foreach(Consist C in consists.Values)
            {
                arr[incr] = C;
                incr++;
            }
            return arr;
        }

        /// <summary>
        /// Exposes the Consists private hashtable variable
        /// </summary>
        public System.Collections.Hashtable Consists
        {
            // Returns the live table itself, so changes made through it change this list.
            get { return this.consists; }
        }

        /// <summary>
        /// Gets a bool indiciating if the specified trainID is available.
        /// </summary>
        public bool Contains(string ID)
        {
            return this.consists.ContainsKey(ID);
        }
        /// <summary>
        /// Adds a consist to the current list of known consists.
        /// </summary>
        public void Add(Consist consist)
        {
            // A duplicate ID is ignored, so its spawn track is not occupied a second time.
            if (!this.consists.ContainsKey(consist.ID))
            {
                this.consists.Add(consist.ID, consist);
                // The spawn track is occupied and becomes the first entry of the consist's track
                // queue.
                consist.SpawnTrack.Occupy();
                consist.On.Enqueue(consist.SpawnTrack);
            }
        }
        /// <summary>
        /// Removes a consist from the current list of known consists.
        /// </summary>
        public void Remove(string ID)
        {
            if (this.consists.ContainsKey(ID))
            {
                // Only the table entry is dropped. The tracks the consist occupies are not touched
                // here.
                this.consists.Remove(ID);
            }
        }
        /// <summary>
        /// Yields an enumerator to iterate through the current set of consists.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.consists.Values.GetEnumerator();
        }
        /// <summary>
        /// Gets an overriden description of the ConsitsList class.
        /// </summary>
        public override string ToString()
        {
            // Count 1 gives "Contains 1 consist", and count 3 gives "Contains 3 consists".
            return "Contains " + this.consists.Count.ToString() + " consist" + ((this.consists.Count != 1) ? "s" : "");
        }

        /// <summary>
        /// Reads every TrainTypes row. A null column throws a MissingData TimeTableException, and a
        /// value outside its inclusive range throws IncorrectData. A throw stops the load, and rows
        /// already read stay added.
        /// </summary>
        internal void LoadConsistPhysics(DBXFer transfer)
        {
            OleDbDataReader dataReader = transfer.Command("SELECT * FROM TrainTypes");
            while (dataReader.Read())
            {
                string consistDescription;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeDescription")))
                    consistDescription = dataReader.GetString(dataReader.GetOrdinal("TrainTypeDescription"));
                else { throw new TimeTableException("TrainTypeDescription cannot be null.", TimeTableException.Type.MissingData); };
                int id;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("ID")))
                    id = dataReader.GetInt32(dataReader.GetOrdinal("ID"));
                else { throw new TimeTableException("ID cannot be null.", TimeTableException.Type.MissingData); };
                double decelerationMax;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeMaxDeceleration"))) 
                {
                    decelerationMax = dataReader.GetDouble(dataReader.GetOrdinal("TrainTypeMaxDeceleration"));
                    // The allowed range is 0 to 1.5, bounds included. Normal deceleration is
                    // limited to 0 to 1.0 below.
                    if (decelerationMax < 0.0f || decelerationMax > 1.5f)
                        throw new TimeTableException("TrainTypeMaxDeceleration has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else { throw new TimeTableException("TrainTypeMaxDeceleration cannot be null.", TimeTableException.Type.MissingData); };
                double decelerationNormal;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeNormalDeceleration")))
                {
                    decelerationNormal = dataReader.GetDouble(dataReader.GetOrdinal("TrainTypeNormalDeceleration"));
                    if (decelerationNormal < 0.0f || decelerationNormal > 1.0f)
                        throw new TimeTableException("TrainTypeNormalDeceleration has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else { throw new TimeTableException("TrainTypeNormalDeceleration cannot be null.", TimeTableException.Type.MissingData); };
                double accelerationMax;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeMaxAcceleration")))
                {
                    accelerationMax = dataReader.GetDouble(dataReader.GetOrdinal("TrainTypeMaxAcceleration"));
                    if (accelerationMax < 0.0f || accelerationMax > 1.5f)
                        throw new TimeTableException("TrainTypeMaxAcceleration has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else { throw new TimeTableException("TrainTypeMaxAcceleration cannot be null.", TimeTableException.Type.MissingData); };
                double accelerationCorner;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeAccelerationCorner")))
                {
                    accelerationCorner = dataReader.GetDouble(dataReader.GetOrdinal("TrainTypeAccelerationCorner"));
                    // The allowed range is 0.1 to 0.9. A value of exactly 0.1 or 0.9 is accepted.
                    if (accelerationCorner < 0.1 || accelerationCorner > 0.9)
                        throw new TimeTableException("TrainTypeAccelerationCorner has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else
                {
                    throw new TimeTableException("TrainTypeAccelerationCorner cannot be null.", TimeTableException.Type.MissingData);
                }
                bool needsCatenary;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTypeNeedsCatenary")))
                {
                    needsCatenary = dataReader.GetBoolean(dataReader.GetOrdinal("TrainTypeNeedsCatenary"));
                }
                else
                {
                    throw new TimeTableException("TrainTypeNeedsCatenary cannot be null.", TimeTableException.Type.MissingData);
                }
                bool frontOnly;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainHasFrontPantoOnly")))
                {
                    frontOnly = dataReader.GetBoolean(dataReader.GetOrdinal("TrainHasFrontPantoOnly"));
                }
                else
                {
                    throw new TimeTableException("TrainHasFrontPantoOnly cannot be null.", TimeTableException.Type.MissingData);
                }
                bool isEMU;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainIsPassengerTrain")))
                {
                    isEMU = dataReader.GetBoolean(dataReader.GetOrdinal("TrainIsPassengerTrain"));
                }
                else
                {
                    throw new TimeTableException("TrainIsPassengerTrain cannot be null.", TimeTableException.Type.MissingData);
                }
                int releaseBrak;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTimeReleaseBrakes")))
                {
                    releaseBrak = dataReader.GetInt32(dataReader.GetOrdinal("TrainTimeReleaseBrakes"));
                    // Brake release time must be from 10 to 300. Emergency brake release below
                    // must be from 30 to 600.
                    if (releaseBrak < 10 || releaseBrak > 300)
                        throw new TimeTableException("TrainTimeReleaseBrakes has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else
                {
                    throw new TimeTableException("TrainTimeReleaseBrakes cannot be null.", TimeTableException.Type.MissingData);
                }
                int releaseEmerBrake;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainTimeReleaseEmergencyBrake")))
                {
                    releaseEmerBrake = dataReader.GetInt32(dataReader.GetOrdinal("TrainTimeReleaseEmergencyBrake"));
                    if (releaseEmerBrake < 30 || releaseEmerBrake > 600)
                        throw new TimeTableException("TrainTimeReleaseEmergencyBrake has an invalid value.", TimeTableException.Type.IncorrectData);
                }
                else
                {
                    throw new TimeTableException("TrainTimeReleaseEmergencyBrake cannot be null.", TimeTableException.Type.MissingData);
                }
                bool isHeavy;
                if (!dataReader.IsDBNull(dataReader.GetOrdinal("TrainIsHeavyFreight")))
                {
                    isHeavy = dataReader.GetBoolean(dataReader.GetOrdinal("TrainIsHeavyFreight"));
                }
                else
                {
                    throw new TimeTableException("TrainIsHeavyFreight cannot be null.", TimeTableException.Type.MissingData);
                }
                // The physics take the maximum acceleration first, then the normal and the maximum
                // deceleration.
                Add(new VehiclePhysics(consistDescription, id, accelerationMax, decelerationNormal, decelerationMax, accelerationCorner, needsCatenary, frontOnly, isEMU, releaseBrak, releaseEmerBrake, isHeavy),id);
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so with 3 consists the index is 0, 1 or 2. An
        /// empty list gives null.
        /// </summary>
        internal Consist Random(Random RandomProvider)
        {
            Consist[] consists = this.ToArray();
            if (this.Consists.Count > 0)
                return consists[RandomProvider.Next(0, this.Consists.Count)];
            else return null;
        }
    }
}
