/*
 * Keeps the player's running salary during a simulation. Each scoring event is an enum member that
 * a lookup table maps to a fixed amount, positive for good operation and negative for errors.
 * Update applies that amount and records a SalaryItem holding the simulation time, the reason, the
 * amount and the resulting total. It then changes CurrentSalary, whose setter raises salaryChange.
 * The recorded history can be read back in order through the indexer, Count and Last.
 */
using System;
using System.Collections.Generic;
using RenviRen.Simulation;
using System.Collections;
using Common;

namespace RenviRen.UI
{
    public class Salary
    {

        /// <summary>
        /// The numbers assigned to these members are used only as table keys here; the amounts
        /// themselves come from the constants below.
        /// </summary>
        public enum SalaryValues
        {
            RouteSet = 45,
            RouteRevoked = 46,
            AnsweringPhone = 47,
            ApprovedEngWorks = 48,
            DirectionNotTurned = 49,
            RouteRevokedCausingEBrake = 50,
            RouteSetNormalThruEngWorks = 51,
            ThrowingSwitchAfterRequest = 52,
            TrainAcceptedAltTrack = 53,
            TrainCollisionEWorks = 54,
            TrainExitsWrongTrack = 55,
            TrainStoppedAndCalls = 56,
            TrainCausedIncident = 57,
            TrainExitingRightTrack = 58,
            TrainStopsAtCorrectPlatform = 59,
            TrainStopsAtCorrectStation = 63,
            TrainStopsOnTime = 71,
            EngineeringWorksRefused = 77
        }

        public const int RouteSet = 5;
        public const int RouteRevoked = -50;
        public const int RouteRevokedCausingEBrake = -500;
        public const int ThrowingSwitchAfterRequest = 10;
        public const int TrainExitsWrongTrack = -250;
        public const int TrainAcceptedAltTrack = 30;
        public const int AnsweringPhone = 1;
        public const int TrainStoppedAndCalls = -11;
        public const int DirectionNotTurned = -25;
        public const int ApprovedEngWorks = 250;
        public const int RouteSetNormalThruEngWorks = -100;
        public const int TrainCollisionEWorks = -1500;
        public const int TrainCausedIncident = -1500;
        public const int TrainExitingRightTrack = 25;
        public const int TrainStopsAtCorrectPlatform = 5;
        public const int TrainStopsAtCorrectStation = 5;
        public const int TrainStopsOnTime = 15;
        public const int EngineeringWorksRefused = -250;

        private Hashtable salaryValueTable;
        public event SalaryChange salaryChange;
        private List<SalaryItem> updates;
        private int currentSalary;
        private Sim simulation;

        /// <summary>
        /// FillTable runs once here. Hashtable.Add throws on a duplicate key, so calling it again
        /// on the same table would fail.
        /// </summary>
        public Salary(Sim simulation)
        {
            this.simulation = simulation;
            salaryValueTable = new Hashtable();
            updates = new List<SalaryItem>();
            FillTable();
        }

        /// <summary>
        /// Adds one entry for each of the 18 enum members, so every value passed to Update finds an
        /// amount.
        /// </summary>
        private void FillTable()
        {

            //Route Set
            salaryValueTable.Add(SalaryValues.RouteSet, RouteSet);

            // Route Incorrectly Set / Cancelled
            salaryValueTable.Add(SalaryValues.RouteRevoked, RouteRevoked);

            // Answer Phone
            salaryValueTable.Add(SalaryValues.AnsweringPhone, AnsweringPhone);

            salaryValueTable.Add(SalaryValues.ApprovedEngWorks, ApprovedEngWorks);
            salaryValueTable.Add(SalaryValues.DirectionNotTurned, DirectionNotTurned);
            salaryValueTable.Add(SalaryValues.RouteRevokedCausingEBrake, RouteRevokedCausingEBrake);
            salaryValueTable.Add(SalaryValues.RouteSetNormalThruEngWorks,RouteSetNormalThruEngWorks);
            salaryValueTable.Add(SalaryValues.ThrowingSwitchAfterRequest,ThrowingSwitchAfterRequest);
            salaryValueTable.Add(SalaryValues.TrainAcceptedAltTrack,TrainAcceptedAltTrack);
            salaryValueTable.Add(SalaryValues.TrainCollisionEWorks,TrainCollisionEWorks);
            salaryValueTable.Add(SalaryValues.TrainExitsWrongTrack, TrainExitsWrongTrack);
            salaryValueTable.Add(SalaryValues.TrainStoppedAndCalls, TrainStoppedAndCalls);
            salaryValueTable.Add(SalaryValues.TrainCausedIncident,TrainCausedIncident);
            salaryValueTable.Add(SalaryValues.TrainExitingRightTrack, TrainExitingRightTrack);
            salaryValueTable.Add(SalaryValues.TrainStopsAtCorrectPlatform, TrainStopsAtCorrectPlatform);
            salaryValueTable.Add(SalaryValues.TrainStopsAtCorrectStation, TrainStopsAtCorrectStation);
            salaryValueTable.Add(SalaryValues.TrainStopsOnTime, TrainStopsOnTime);
            salaryValueTable.Add(SalaryValues.EngineeringWorksRefused, EngineeringWorksRefused);
        }

        /// <summary>
        /// The new total is computed before the setter runs, so the record matches the resulting
        /// salary. For example, with a salary of 100, RouteRevoked gives incr -50, and both the
        /// item total and CurrentSalary become 50. Simulation must be set, because this reads its
        /// clock.
        /// </summary>
        public void Update(SalaryValues value)
        {
            int incr = (int)salaryValueTable[value];

            updates.Add(new SalaryItem(Simulation.timer.Now, value, incr, CurrentSalary + incr));
            
            CurrentSalary += incr;
        }

        public Sim Simulation
        {
            get { return simulation; }
            set { simulation = value; }

        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException before the first Update, because the list is still
        /// empty.
        /// </summary>
        public SalaryItem Last
        {
            get { return updates[updates.Count - 1]; }
        }
        /// <summary>
        /// Index 0 is the earliest update, and entries follow the order of the Update calls.
        /// </summary>
        public SalaryItem this [int index]
        {
            get { return updates[index]; }
        }

        public int Count
        {
            get { return updates.Count; }
        }

        public int CurrentSalary
        {
            get { return currentSalary; }
            set 
            {
                // Raises salaryChange only on a real change. Every table amount is nonzero, so
                // each Update triggers it.
                if (currentSalary != value)
                {
                    currentSalary = value;
                    if (salaryChange != null)
                        salaryChange(currentSalary);
                }
            }
        }
    }

    /// <summary>
    /// One history entry: when an update happened, why, by how much, and the salary total straight
    /// after it.
    /// </summary>
    public class SalaryItem
    {
        private DateTime time;
        private Salary.SalaryValues reason;
        private int amount;
        private int currentTotal;

        public int CurrentTotal
        {
            get { return currentTotal; }
            set { currentTotal = value; }
        }

        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }
        public Salary.SalaryValues Reason
        {
            get { return reason; }
            set { reason = value; }
        }
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public SalaryItem(DateTime time, Salary.SalaryValues reason, int amount, int currentTotal)
        {
            this.time = time;
            this.reason = reason;
            this.amount = amount;
            this.currentTotal = currentTotal;
        }
    }
}
