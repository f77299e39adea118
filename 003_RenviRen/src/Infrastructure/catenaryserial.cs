/*
 * Models a series catenary connector whose open, closed or tripped state drives power flow through
 * the catenary network. Changes go through the State setter: it notifies listeners, then closing
 * propagates power, while opening propagates loss. Move cycles the state, and the constructor sets
 * the initial state without any of these effects.
 */
using System;
using RenviRen.Simulation;

namespace RenviRen.Infrastructure {
    public class CatenarySerial : CatenaryConnector {
        public event OnStateChange onStatusChange;
        private CatenaryGroup catenaryGroup;
        private string feeder;
        private Status state;

        public CatenaryGroup CatenaryGroup {
            get { return catenaryGroup; }
            set { catenaryGroup = value; }
        }

        public string Feeder {
            get { return feeder; }
        }

        public CatenarySerial(string name, string description, string feeder, CatenaryGroup group, Status status, Sim simulation) : base(name, description, simulation) {
            Type = ConnectorType.Serial;

            //Serial Construction
            this.feeder = feeder;
            catenaryGroup = group;
            // The field is assigned directly, so the initial status raises no event and propagates
            // neither power nor loss.
            state = status;
        }

        public override string ToString() {
            return Description + ": " + State;
        }

        /// <summary>
        /// Closed becomes Open, Open becomes Closed and Tripped becomes Open; any other status is
        /// left unchanged.
        /// </summary>
        public void Move() {
            if (State == Status.Closed) {
                State = Status.Open;
            }
            else if (State == Status.Open) {
                State = Status.Closed;
            }
            else if (State == Status.Tripped) {
                State = Status.Open;
            }
        }

        public Status State {
            get { return state; }
            set {
                Status oldStatus = state;
                // Assigning the current value does nothing: no event and no propagation.
                if (state != value) {
                    state = value;
                    if (onStatusChange != null) onStatusChange(this, State);
                    if (state == Status.Closed) CatenaryNetwork.PropagatePower(this);
                    // Visited groups are cleared before PropagateLoss runs. A move from Tripped to
                    // Open only changes the state and notifies listeners.
                    if ((state == Status.Open) && (oldStatus != Status.Tripped)) {
                        CatenaryNetwork.ClearVisitedGroups(simulation);
                        CatenaryNetwork.PropagateLoss(this);
                    }
                }
            }
        }
    }
}
