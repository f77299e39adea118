/*
 * Runs scripted radio conversations between the dispatcher and a caller as small state machines,
 * with one handler method for each ConversationType. The constructor binds the matching handler to
 * the update delegate, and every assignment to State runs that handler once; Pickup moves the
 * conversation to step 1 and Terminate moves it to -1. A step that must wait calls
 * InitiateRandomDelay, which records a due time and returns false, and the shared timer's ticks
 * then re-run that same step until the time has passed. Steps float lines and offer reply buttons
 * through the static commSystem, then end the conversation and call SendResult, which raises the
 * result events. Terminating before any result was sent reports Indeterminate instead.
 */
using System;
using System.Collections.Generic;
using RenviRen.Vehicles;
using RenviRen.Simulation;
using Common.Helpers;
using Common;

namespace RenviRen.Comm
{
    /// <summary>
    /// The static commSystem must be assigned before any instance is built, because the constructor
    /// subscribes to its Timer and every step talks through it.
    /// </summary>
    public class CommConversation
    {
        /// <summary>
        /// Shared by all conversations; it supplies the timer, the floated lines, the buttons, the
        /// lock and the ending calls used by every handler.
        /// </summary>
        public static CommSystem commSystem;
        /// <summary>
        /// Read only by F_DispatcherCallsNeighbour in step 1: true offers the cessation request,
        /// which leads to Allow, and false offers the resumption request, which leads to
        /// AllowAlternative.
        /// </summary>
        bool option = false;
        RenviRen.Vehicles.Consist selectedTrain;

        /// <summary>
        /// When non-null, SendResult also raises OnResultUnique with this value; when null, that
        /// event is skipped.
        /// </summary>
        string id = null;
        /// <summary>
        /// Value held for the caller and handed back unchanged through OnResultTag and
        /// OnResultSenderTag.
        /// </summary>
        object tag = null;
        bool callingOut;
        string startPointName = null;
        /// <summary>
        /// Set by SendResult. Step -1 of every handler checks it, so terminating after a result was
        /// delivered adds nothing, while terminating before one reports Indeterminate.
        /// </summary>
        bool Success = false;


        public bool Option {
            get { return option; }
            set { option = value; }
        }

        public RenviRen.Vehicles.Consist SelectedTrain
        {
            get { return selectedTrain; }
            set
            {
                selectedTrain = value;
            }
        }

        public string ID {
            get { return id; }
            set { id = value; }
        }

        public object Tag {
            get { return tag; }
            set { tag = value; }
        }

        public bool CallingOut {
            get { return callingOut; }
            set { callingOut = value; }
        }

        public string Channel { get; set; }

        public string StartPointName {
            get { return startPointName; }
            set { startPointName = value; }
        }

        /// <summary>
        /// Selects the handler that AttachFunction binds; each member listed here has its own case
        /// there.
        /// </summary>
        public enum ConversationType
        {
            TrainWaitingAtSignal,
            NeighbourRequestsAltTrack,
            NeighbourNotifiesDelay,
            NeighbourNotifiesDelayNoPrev,
            NeighbourNotifiesArrivingDelayed,
            NeighbourNotifiesArrivingExtra,
            NeighbourNotifiesArrivingFAC,
            NeighbourRequestsDirectionChange,
            NeighbourNotifiesSingleLineArrival,
            TrainEmergencyCallOfDriver,
            TrainEmergencyCallOfDriverAfterEarthingIndicent,
            TrainEmergencyCallOfDriverAfterLeavingCatenary,
            TrainCallsInAsThereIsPowerAgain,
            TrainSendInWrongDirection,
            TrainStoppedAtSignalWrongDirection,
            WorkerRequestsSwitchThrown,
            EngineeringManagerRequestsTrackPossession,
            EngineeringManagerEndsTrackPossession,
            EngineeringManagerEndsCatenaryEarthing,
            EngineeringManagerRequestsCatenaryEarthing,
            DispatcherCallsNeighbour,
            TrainCallOfDriverBrakeDefect,
            TrainCallOfDriverBrakeDefectRepaired,
            NeighbourComplainsTrainArrivingWrongLine,
        }

        /// <summary>
        /// The outcome each handler reports at its end, with a meaning that depends on the handler,
        /// for example Allow or Deny for a possession request and Proceed or Wait for a train
        /// stopped at a wrong-direction signal; Indeterminate comes only from step -1.
        /// </summary>
        public enum CommResult
        {
            Allow,
            AllowAlternative,
            Deny,
            Ack,
            Indeterminate,
            Proceed,
            Wait,
            Cancel
        }

        /// <summary>
        /// SendResult raises the four result events in this order: OnResult, OnResultUnique (only
        /// when ID is set), OnResultTag and OnResultSenderTag. Subscribers choose the event that
        /// carries the context they need.
        /// </summary>
        public delegate void CommConversationResult(CommResult result);
        public event CommConversationResult OnResult;

        public delegate void CommConversationResultWithUniqueID(CommResult result, string ID);
        public event CommConversationResultWithUniqueID OnResultUnique;

        public delegate void CommConversationResultWithTag(CommResult result, object tag);
        public event CommConversationResultWithTag OnResultTag;

        public delegate void CommConversationResultWithSenderAndTag(CommConversation conversation, CommResult result, object tag);
        public event CommConversationResultWithSenderAndTag OnResultSenderTag;

        public string EndPointName { get; set; }

        public ConversationType Type { get; set; }

        /// <summary>
        /// Assigning State is what advances a conversation: the setter stores the value and runs
        /// the bound handler once, even when the value has not changed. Handlers that write the
        /// field state directly move on without that extra run.
        /// </summary>
        public int State { 
            get { return state; } 
            set { 
                state = value; 
                update();
            } 
        }

        /// <summary>
        /// Handlers switch on this value. The constructor sets 0, which no handler acts on; Pickup
        /// sets 1 and Terminate sets -1; every other number is a step reached through a button.
        /// </summary>
        int state;

        /// <summary>
        /// Records which branch of F_NeighbourRequestsAltTrack was taken (3 for refusal, 4 for
        /// acceptance) so that the shared final step 5 can pick Deny or Allow. The starting value
        /// -1 means no branch yet, and step 5 maps it to Deny as well.
        /// </summary>
        int decisionResult = -1;
        /// <summary>
        /// Bound once by AttachFunction, then called by the State setter and by Timer_OnTick.
        /// </summary>
        UpdateState update;
        /// <summary>
        /// Due time of the pending random delay on the comm timer; DateTime.MinValue means no delay
        /// is pending. Timer_OnTick uses it to decide whether to re-run the current step.
        /// </summary>
        DateTime target = DateTime.MinValue;

        /// <summary>
        /// Order matters here: simulation and thisName must be set before State = 0 runs the
        /// handler for the first time, and AttachFunction must bind update first or the setter
        /// would call a null delegate. No handler has a case 0, so that first run shows nothing,
        /// though F_DispatcherCallsNeighbour still reads the spawn track before its switch.
        /// </summary>
        public CommConversation(ConversationType type, string sender, string Channel, Sim simulation)
        {

            thisName = sender;
            this.Type = type;
            this.Channel = Channel;
            this.simulation = simulation;

            AttachFunction();

            State = 0;

            // Every tick reaches Timer_OnTick, but only conversations with a pending delay re-run
            // their step.
            commSystem.Timer.OnTick += new Common.Helpers.SimTimerTick(Timer_OnTick);
        }

        /// <summary>
        /// Re-runs the current step while a delay is pending, so a step that broke out early is
        /// called again until InitiateRandomDelay returns true. Example: a step entered at time T
        /// that draws 2500 ms is re-run on each tick and goes on at the first tick at or after T +
        /// 2500 ms.
        /// </summary>
        void Timer_OnTick(object Sender, EventArgs e)
        {
            if (target != DateTime.MinValue)
                update();
        }

        /// <summary>
        /// Maps each ConversationType to its handler; several handlers share the same step layout.
        /// An integer cast to ConversationType outside the listed members matches no case and
        /// leaves update null.
        /// </summary>
        void AttachFunction()
        {
            switch (Type)
            {
                case ConversationType.TrainWaitingAtSignal:
                    update = F_TrainWaitingAtSignal;
                    break;
                case ConversationType.NeighbourRequestsAltTrack:
                    update = F_NeighbourRequestsAltTrack;
                    break;
                case ConversationType.NeighbourNotifiesDelay:
                    update = F_NeighbourNotifiesDelay;
                    break;
                case ConversationType.NeighbourNotifiesArrivingDelayed:
                    update = F_NeighbourNotifiesArrivingDelayedTrain;
                    break;
                case ConversationType.NeighbourRequestsDirectionChange:
                    update = F_NeighbourRequestsDirChange;
                    break;
                case ConversationType.TrainEmergencyCallOfDriver:
                    update = F_TrainEmergencyCallOfDriver;
                    break;
                case ConversationType.TrainEmergencyCallOfDriverAfterEarthingIndicent:
                    update = F_TrainEmergencyCallOfDriverAfterEarthingIndicent;
                    break;
                case ConversationType.TrainEmergencyCallOfDriverAfterLeavingCatenary:
                    update = F_TrainEmergencyCallOfDriverAfterLeavingCatenary;
                    break;
                case ConversationType.WorkerRequestsSwitchThrown:
                    update = F_WorkerRequestsSwitchThrown;
                    break;
                case ConversationType.EngineeringManagerRequestsTrackPossession:
                    update = F_EngineeringManagerRequestsTrackPossession;
                    break;
                case ConversationType.EngineeringManagerEndsTrackPossession:
                    update = F_EngineeringManagerEndsTrackPossession;
                    break;
                case ConversationType.EngineeringManagerRequestsCatenaryEarthing:
                    update = F_EngineeringManagerRequestsCatenaryEarthing;
                    break;
                case ConversationType.EngineeringManagerEndsCatenaryEarthing:
                    update = F_EngineeringManagerEndsCatenaryEarthing;
                    break;
                case ConversationType.DispatcherCallsNeighbour:
                    update = F_DispatcherCallsNeighbour;
                    break;
                case ConversationType.TrainCallsInAsThereIsPowerAgain:
                    update = F_TrainCallsInAsThereIsPowerAgain;
                    break;
                case ConversationType.TrainSendInWrongDirection:
                    update = F_TrainSendInWrongDirection;
                    break;
                case ConversationType.TrainStoppedAtSignalWrongDirection:
                    update = F_TrainStoppedAtSignalWrongDirection;
                    break;
                case ConversationType.NeighbourNotifiesSingleLineArrival:
                    update = F_NeighbourNotifiesSingleLineArrival;
                    break;
                case ConversationType.TrainCallOfDriverBrakeDefect:
                    update = F_TrainCallOfDriverBrakeDefect;
                    break;
                case ConversationType.TrainCallOfDriverBrakeDefectRepaired:
                    update = F_TrainCallOfDriverBrakeDefectRepaired;
                    break;
                case ConversationType.NeighbourNotifiesArrivingExtra:
                    update = F_NeighbourNotifiesArrivingExtraTrain;
                    break;
                case ConversationType.NeighbourNotifiesArrivingFAC:
                    update = F_NeighbourNotifiesArrivingFACTrain;
                    break;
                case ConversationType.NeighbourComplainsTrainArrivingWrongLine:
                    update = F_NeighbourComplainsTrainArrivingWrongLine;
                    break;
                case ConversationType.NeighbourNotifiesDelayNoPrev:
                    update = F_NeighbourNotifiesDelayNoPrev;
                    break;
            }
        }

        /// <summary>
        /// Incoming neighbour complaint with a single path: step 1 offers the introduction button
        /// to 2, the neighbour states the error after a wait and offers the acknowledgement button
        /// to 3, and step 3 ends the call with Ack.
        /// </summary>
        private void F_NeighbourComplainsTrainArrivingWrongLine()
        {
            switch (State)
            {
                // Step 1 is set by Pickup. The number passed to RequestButton is the step of this
                // switch that the reply leads to.
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    // The first call only starts a wait of 2000 to 3999 ms and breaks out; the
                    // neighbour's line and the next button appear on the first tick after the wait
                    // has passed.
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourWrongLineError", this);
                    commSystem.RequestButton("NeighbourWrongLineAcknowledge", 3, this);
                    break;
                // Unlike the waiting steps, this step never breaks out: it ends the conversation
                // and reports Ack in this same call, and it floats the confirmation line only when
                // InitiateRandomDelay returns true.
                case 3:
                    if (InitiateRandomDelay(3000, 1000))
                        commSystem.FloatBit(thisName, "NeighbourWrongLineErrorConfirm", this);
                    commSystem.EndConversation(this);
                    // Writing the field skips the setter, so the handler does not run again; later
                    // calls land in the resting step 4.
                    state = 4;
                    SendResult(CommResult.Ack);
                    break;
                // Resting step after the result; any calls that still arrive, such as timer ticks,
                // do nothing here.
                case 4:
                    break;
                // Reached through Terminate. Because SendResult sets Success, repeated runs of
                // this step, for example from ticks while a delay is still pending, report
                // Indeterminate only once.
                case -1:
                    if (!Success)
                    {
                        // Floats localized text 64, framed by asterisks, as the notice for an
                        // unfinished conversation.
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the same layout as the complaint handler, with delay-notification texts: one
        /// confirmation button leads to step 3, which ends the call with Ack without waiting and
        /// then rests in step 4.
        /// </summary>
        private void F_NeighbourNotifiesDelay()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesDelay", this);
                    commSystem.RequestButton("ConfirmationNeighbourNotifiesDelay", 3, this);
                    break;
                case 3:
                    if (InitiateRandomDelay(3000, 1000))
                        commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                    commSystem.EndConversation(this);
                    state = 4;
                    SendResult(CommResult.Ack);
                    break;
                case 4:
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the same steps as F_NeighbourNotifiesDelay; only the neighbour's line and the text
        /// of the confirmation button differ.
        /// </summary>
        private void F_NeighbourNotifiesDelayNoPrev()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesDelayNoPrev", this);
                    commSystem.RequestButton("ConfirmationNeighbourNotifiesDelayNoPrev", 3, this);
                    break;
                case 3:
                    if (InitiateRandomDelay(3000, 1000))
                        commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                    commSystem.EndConversation(this);
                    state = 4;
                    SendResult(CommResult.Ack);
                    break;
                case 4:
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Neighbour announces a delayed train in three steps, with no resting step. Step 3 floats
        /// the neighbour's confirmation at once, without calling InitiateRandomDelay, then ends the
        /// call with Ack.
        /// </summary>
        private void F_NeighbourNotifiesArrivingDelayedTrain()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingDelayed", this);
                    commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingDelayed", 3, this);
                    break;
                // With no delay check, the confirmation is floated in the same call that ends the
                // conversation.
                case 3:
                    commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Neighbour asks to send a train on another track. The dispatcher accepts (step 4) or
        /// refuses (step 3); both branches float the neighbour's reply after a wait and lead to a
        /// confirm button for step 5, which reports Allow or Deny based on decisionResult.
        /// </summary>
        private void F_NeighbourRequestsAltTrack()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourRequestSendTrainOnTrack", this);
                    // Acceptance leads to 4 and refusal to 3, the reverse of the order in which
                    // the buttons are listed; step 5 depends on those numbers through
                    // decisionResult.
                    commSystem.RequestButton("AcceptanceRequestSendTrainOnTrack", 4, this);
                    commSystem.RequestButton("RefusalRequestSendTrainOnTrack", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "AcknowledgementRefusalRequestSendTrainOnTrack", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    // Recorded only after the wait has passed, so step 5 sees the branch that was
                    // taken. Example: refusing sets 3, and step 5 then reports Deny because 3 is
                    // not 4.
                    decisionResult = 3;
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    decisionResult = 4;
                    break;
                // Shared final step for both branches: any value in decisionResult other than 4
                // gives Deny.
                case 5:
                    commSystem.EndConversation(this);
                    SendResult((decisionResult == 4) ? CommResult.Allow : CommResult.Deny);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports waiting at a signal. The steps run 1, 2, 3, 4 with no branching: two
        /// waits, each followed by a driver line and a button, and step 4 ends the call with Ack.
        /// </summary>
        private void F_TrainWaitingAtSignal()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WaitingAtSignalXTime", this);
                    commSystem.RequestButton("ConfirmTrainStopped", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WillWaitAtSignal", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Neighbour asks for a direction change, and the dispatcher has three answers. The button
        /// to 4 gives Allow and the button to 5 gives Deny. The plain refusal to 3 leads to a
        /// second question about an alternative track, whose refusal (6) gives Deny and whose
        /// acceptance (7) gives AllowAlternative.
        /// </summary>
        private void F_NeighbourRequestsDirChange()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourRequestDirectionChange", this);
                    commSystem.RequestButton("DispatcherRefusesDirectionChange", 3, this);
                    commSystem.RequestButton("DispatcherAcceptsDirectionChange", 4, this);
                    commSystem.RequestButton("DispatcherRefusesDirectionChangeAfterOtherTrain", 5, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourRequestAltTrackAfterDirectionChangeRefusal", this);
                    commSystem.RequestButton("RefusalRequestSendTrainOnTrack", 6, this);
                    commSystem.RequestButton("AcceptanceRequestSendTrainOnTrack", 7, this);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourAcknowledge", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                // Steps 6 and 7 float the neighbour's answer without waiting, in the same call
                // that ends the conversation.
                case 6:
                    commSystem.FloatBit(thisName, "AcknowledgementRefusalRequestSendTrainOnTrack", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                case 7:
                    commSystem.FloatBit(thisName, "ConfirmationRequestSendTrainOnTrack", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Neighbour announces an arrival. The dispatcher's repeat button leads to 3, where the
        /// neighbour acknowledges after a wait and the call ends with Ack.
        /// </summary>
        private void F_NeighbourNotifiesSingleLineArrival()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingFromSingleLine", this);
                    commSystem.RequestButton("DispatcherRepeatNeighbourNotifiesArrivingFromSingleLine", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourAcknowledge", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports a repaired train. The steps run 1, 2, 3, 4, with a wait before each of
        /// the driver's two lines, and end with Ack.
        /// </summary>
        private void F_TrainCallOfDriverBrakeDefectRepaired()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverNotifiesRepairedTrain", this);
                    commSystem.RequestButton("DispatcherAcknowledgesRepairedTrain", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIsHappyAgain", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports a failure and the dispatcher picks one of two buttons. The button to 3
        /// makes the driver float a second line and ends through 5 with Ack. The button to 4 floats
        /// nothing, offers only a confirm button after the wait, and ends through 6 with
        /// AllowAlternative.
        /// </summary>
        private void F_TrainCallOfDriverBrakeDefect()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverNotifiesFailure", this);
                    commSystem.RequestButton("DispatcherAcknowledgesFailureFixQuick", 3, this);
                    commSystem.RequestButton("DispatcherAcknowledgesFailureFixSlow", 4, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverNotifiesFailure2", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    break;
                // This branch has no driver line; the wait only delays the confirm button.
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 5:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports an incident at a possession. After the dispatcher's response in step 3
        /// the driver asks to continue, and the two offered buttons go straight to end steps: the
        /// one to 6 reports AllowAlternative and the one to 5 reports Allow.
        /// </summary>
        private void F_TrainEmergencyCallOfDriver()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossession", this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentAtPossession", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossessionWantToContinue", this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentNotMyFault", 6, this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentMyFault", 5, this);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossessionContinues", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    break;
                case 5:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same incident dialogue as F_TrainEmergencyCallOfDriver with earthing texts, but the
        /// second button leads to step 4, where the driver answers after a wait before a confirm
        /// button to 5; that path ends with Ack, and the button to 6 ends at once with
        /// AllowAlternative.
        /// </summary>
        private void F_TrainEmergencyCallOfDriverAfterEarthingIndicent()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossessionEarth", this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentAtPossessionEarth", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossessionWantToContinueEarth", this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentNotMyFaultEarth", 6, this);
                    commSystem.RequestButton("DispatcherResponseAfterIncidentMyFaultEarth", 4, this);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverIncidentAtPossessionContinuesEarth", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    break;
                case 5:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports that the train left the catenary. After the acknowledgement in step 3 the
        /// dispatcher chooses: the button to 6 ends with AllowAlternative, and the button to 4
        /// brings a driver reply after a wait, then a confirm button to 5 and Ack.
        /// </summary>
        private void F_TrainEmergencyCallOfDriverAfterLeavingCatenary()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverReportsLeavingCatenary", this);
                    commSystem.RequestButton("DispatcherAcknowledgeTrainLeftCatenary", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverStandingLeftCatenary", this);
                    commSystem.RequestButton("DispatcherResponseNOTMyFault", 6, this);
                    commSystem.RequestButton("DispatcherResponseMyFault", 4, this);

                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverResponseCatenaryLeft", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    break;
                case 5:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Worker request with three dispatcher answers. Buttons 3 and 4 lead to the same worker
        /// confirmation and to Ack, so the result cannot tell them apart; button 5 brings the stop
        /// confirmation and Deny. Each answer waits before the worker speaks and ends the call in
        /// that same step.
        /// </summary>
        private void F_WorkerRequestsSwitchThrown()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "GreaseRequest", this);
                    commSystem.RequestButton("DispatcherGreaseRequestAcknowledge", 3, this);
                    commSystem.RequestButton("DispatcherGreaseRequestWait", 4, this);
                    commSystem.RequestButton("DispatcherGreaseRequestStop", 5, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "GreaseRequestConfirm", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "GreaseRequestConfirm", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "GreaseRequestConfirmStop", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Possession request. Allowing (3) brings the worker's acceptance and a confirm button to
        /// 4, which reports Allow; denying (5) brings the worker's reply and a confirm button to 6,
        /// which reports Deny.
        /// </summary>
        private void F_EngineeringManagerRequestsTrackPossession()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestPossession", this);
                    commSystem.RequestButton("DispatcherResponseToRequestPossessionAllowed", 3, this);
                    commSystem.RequestButton("DispatcherResponseToRequestPossessionDenial", 5, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestPossessionAcceptance", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestPossessionContactAgain", this);
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// End of a possession. The steps run 1, 2, 3, 4, each worker line comes after a wait, and
        /// the call ends with Ack.
        /// </summary>
        private void F_EngineeringManagerEndsTrackPossession()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerEndsPossession", this);
                    commSystem.RequestButton("DispatcherEndsPossession", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerEndsPossessionFinish", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same layout as the possession request, with earthing texts: the path through 3 and 4
        /// gives Allow, and the path through 5 and 6 gives Deny.
        /// </summary>
        private void F_EngineeringManagerRequestsCatenaryEarthing()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroup", this);
                    commSystem.RequestButton("DispatcherResponseToEarthingAllowed", 3, this);
                    commSystem.RequestButton("DispatcherResponseToEarthingDenial", 5, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroupAcceptance", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerRequestingEarthingOfGroupWillContactAgain", this);
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same linear layout as the end of a possession, with earthing texts; the call ends with
        /// Ack.
        /// </summary>
        private void F_EngineeringManagerEndsCatenaryEarthing()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerEndsEarthing", this);
                    commSystem.RequestButton("DispatcherEndsEarthing", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "WorkerEndsEarthingFinish", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver wants to continue now that power is back. Acknowledging (3) leads through the
        /// driver's reply and a confirm button to 4 and Allow; the must-wait answer (5) leads
        /// through the driver's reply and 6 to Deny.
        /// </summary>
        private void F_TrainCallsInAsThereIsPowerAgain()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverWantsToContinueAsThereIsPowerAgain", this);
                    commSystem.RequestButton("DispatcherAcknowledgesPowerAgain", 3, this);
                    commSystem.RequestButton("DispatcherAcknowledgesPowerButMustWait", 5, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverPowerContinues", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverPowerWillWait", this);
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Deny);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver reports being sent in the wrong direction. The steps run 1, 2, 3, 4 with a wait
        /// before each driver line, and the call ends with Ack.
        /// </summary>
        private void F_TrainSendInWrongDirection()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverCallsWentWrongDirection", this);
                    commSystem.RequestButton("DispatcherResponseWrongDirection", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverResponseToWrongDirection", this);
                    commSystem.RequestButton("ConfirmMessage", 4, this);
                    break;
                case 4:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Outgoing call from the dispatcher to the neighbour. Unlike the incoming handlers, step 1
        /// waits and lets the neighbour introduce itself, then offers only the requests that the
        /// track state allows. Each branch waits for the neighbour's reply, offers a confirm
        /// button, and ends through EndOutGoingConversation with its own result: direction change
        /// gives Ack, cessation Allow, resumption AllowAlternative, wrong-line train Proceed, and
        /// cancelling wrong-line working Cancel.
        /// </summary>
        private void F_DispatcherCallsNeighbour()
        {
            // Read on every call, including step 0 from the constructor, timer ticks and step -1,
            // so the simulation must supply a spawn track whenever this handler runs. The button
            // conditions in step 1 use the track state at the moment the wait ends.
            Track track = simulation.SpawnTrackForCallingOut;
            // nextSection may be null; each condition below checks for that before using it.
            Section nextSection = track.NextSection(track.SpawnDirection);
            
            switch (State)
            {
                case 1:

                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "IntroductionNeighbour", this);
                    
                    // The direction change is offered only when the track is not a wrong line and
                    // the next section exists, is free (not occupied and no route set into it), is
                    // of Cooperative type and has a direction flag that already matches the spawn
                    // direction. If any test fails, the button is left out.
                    if (!track.IsWrongLine && nextSection != null && !nextSection.IsSectionOccupied && !nextSection.IsRouteSetIntoSection && nextSection.SectionType == Section.Type.Cooperative && nextSection.DirectionFlag == track.SpawnDirection)
                        commSystem.RequestButton("DispatcherRequestsNeighbourDirectionChange", 2, this);
                    
                    // Exactly one of cessation (to 3) or resumption (to 4) is offered, chosen by
                    // Option.
                    if (Option)
                        commSystem.RequestButton("DispatcherRequestsCessationofTrains", 3, this);
                    else
                        commSystem.RequestButton("DispatcherRequestsResumptionofTrains", 4, this);

                    // Wrong-line offers need a free next section that is not of Master type and no
                    // wrong-line working already active.
                    if (nextSection != null && !nextSection.IsRouteSetIntoSection && !nextSection.IsSectionOccupied && !track.WrongLineWorkingIsActive && nextSection.SectionType != Section.Type.Master)
                    {
                        // macros must be set and must hold a NEIGHBOUR key; otherwise this throws
                        // a NullReferenceException or a KeyNotFoundException from the dictionary
                        // indexer. An empty list adds no buttons.
                        List<Consist> possibleTrains = simulation.GetPossibleWrongLineTrains(macros["NEIGHBOUR"]);
                        // Adds one button per candidate train, each passing the pair TRAIN and
                        // that train's ID. All of these buttons lead to step 5, so the result does
                        // not say which train was picked.
                        foreach (Consist train in possibleTrains)
                            commSystem.RequestMacroButton("DispatcherRequestsToSendTrainWrongLine", new string[] { "TRAIN", train.ID }, 5, this);
                    }

                    // Cancel is offered when wrong-line working is active and the next section is
                    // free. Through WrongLineWorkingIsActive, this button and the wrong-line
                    // offers above are never both present.
                    if (track.WrongLineWorkingIsActive && nextSection != null && !nextSection.IsRouteSetIntoSection && !nextSection.IsSectionOccupied)
                    {
                        commSystem.RequestButton("DispatcherCancelsToSendTrainWrongLine", 10, this);
                    }
                    
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourAllowsDirectionChange", this);
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourRepeatsCessationofTrains", this);
                    commSystem.RequestButton("ConfirmMessage", 7, this);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourRepeatsResumptionofTrains", this);
                    commSystem.RequestButton("ConfirmMessage", 8, this);
                    break;
                case 5:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourAllowsToSendTrainWrongLine", this);
                    commSystem.RequestButton("ConfirmMessage", 9, this);
                    break;
                // End steps 6 to 9 and 11 close the call with EndOutGoingConversation rather than
                // EndConversation and report their branch's result without waiting.
                case 6:
                    commSystem.EndOutGoingConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case 7:
                    commSystem.EndOutGoingConversation(this);
                    SendResult(CommResult.Allow);
                    break;
                case 8:
                    commSystem.EndOutGoingConversation(this);
                    SendResult(CommResult.AllowAlternative);
                    break;
                case 9:
                    commSystem.EndOutGoingConversation(this);
                    SendResult(CommResult.Proceed);
                    break;
                // Cancel branch: the neighbour confirms after a wait, and the confirm button to 11
                // reports Cancel.
                case 10:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourCancelsToSendTrainWrongLine", this);
                    commSystem.RequestButton("ConfirmMessage", 11, this);
                    break;
                case 11:
                    commSystem.EndOutGoingConversation(this);
                    SendResult(CommResult.Cancel);
                    break;
                // When the call is terminated without a result, the outgoing conversation is also
                // closed here.
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        commSystem.EndOutGoingConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Driver is stopped at a signal and reports a wrong direction; the dispatcher answers with
        /// one of two responses. The response to 3 leads through the driver's reply to 5 and
        /// Proceed, and the response to 4 leads through its reply to 6 and Wait.
        /// </summary>
        private void F_TrainStoppedAtSignalWrongDirection()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverCallsSignalShowsWrongDirection", this);
                    commSystem.RequestButton("DispatcherResponseWrongDirection", 3, this);
                    commSystem.RequestButton("DispatcherResponseSignalWrongDirection", 4, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverResponseToWrongDirection", this);
                    commSystem.RequestButton("ConfirmMessage", 5, this);
                    break;
                case 4:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "DriverResponseToWrongDirectionSignal", this);
                    commSystem.RequestButton("ConfirmMessage", 6, this);
                    break;
                case 5:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Proceed);
                    break;
                case 6:
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Wait);
                    break;
                // Unlike most incoming handlers, this one also ends the conversation when it is
                // terminated without a result.
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        commSystem.EndConversation(this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Neighbour announces an extra train. It works like the other arrival notices, but step 3
        /// waits before the neighbour's confirmation and then ends with Ack in that same call.
        /// </summary>
        private void F_NeighbourNotifiesArrivingExtraTrain()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingExtra", this);
                    commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingExtra", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;

                    commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same steps as the extra-train notice with its own texts: step 3 waits, floats the
        /// confirmation and ends with Ack.
        /// </summary>
        private void F_NeighbourNotifiesArrivingFACTrain()
        {
            switch (State)
            {
                case 1:
                    commSystem.RequestButton("Introduction", 2, this);
                    break;
                case 2:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourNotifiesArrivingFAC", this);
                    commSystem.RequestButton("ConfirmationNeighbourNotifiesArrivingFAC", 3, this);
                    break;
                case 3:
                    if (!InitiateRandomDelay(3000, 1000))
                        break;
                    commSystem.FloatBit(thisName, "NeighbourConfirmMessage", this);
                    commSystem.EndConversation(this);
                    SendResult(CommResult.Ack);
                    break;
                case -1:
                    if (!Success)
                    {
                        commSystem.FloatMsg("     ***** " + simulation.Loc.Get(64) + " *****", this);
                        SendResult(CommResult.Indeterminate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Non-blocking wait shared by all steps. With no delay pending, it sets target to the
        /// timer's now plus approximateLength plus r.Next(-deviation, deviation), whose upper bound
        /// is exclusive, so 3000 and 1000 give 2000 to 3999 ms. It returns true once, on the first
        /// call at or after target, and clears target so that the next step starts a new delay.
        /// Since target is a single field, only one delay can be pending per conversation.
        /// </summary>
        private bool InitiateRandomDelay(int approximateLength, int deviation)
        {
            bool rt = false;

            if (target == DateTime.MinValue)
            {
                int delay;
                Random r = new Random();
                target = commSystem.Timer.Now;
                // Example: a draw of -250 gives 2750 ms after the current timer time.
                delay = approximateLength + r.Next(-deviation, deviation);
                target = target.AddMilliseconds(delay);
            }
            // This check also runs right after target is set; a positive delay makes it fail, so
            // the caller breaks out and waits for ticks.
            if (target <= commSystem.Timer.Now)
            {
                rt = true;
                target = DateTime.MinValue;
            }

            return rt;
        }

        /// <summary>
        /// Incoming call: connects through commSystem only when the destination is the dispatcher's
        /// transceiver. For any other destination nothing happens here and the conversation stays
        /// at step 0.
        /// </summary>
        public void Call(string fromName, CommSystem.Transceivers from, CommSystem.Transceivers to)
        {
            if (to == CommSystem.Transceivers.Dispatcher)
                commSystem.Connect(fromName, from, this);
        }

        

        /// <summary>
        /// Outgoing counterpart of Call, using ConnectOut with the callee's name; it too acts only
        /// when to is the dispatcher's transceiver.
        /// </summary>
        public void CallOut(string toName, CommSystem.Transceivers from, CommSystem.Transceivers to)
        {
            if (to == CommSystem.Transceivers.Dispatcher)
                commSystem.ConnectOut(toName, from, this);
        }

        /// <summary>
        /// Locks the conversation in commSystem before setting State to 1, so the first step runs
        /// with the lock already held. That step offers the introduction button, or, for an
        /// outgoing call, starts the neighbour's wait.
        /// </summary>
        internal void Pickup()
        {
            commSystem.Lock(this);
            State = 1;
        }

        /// <summary>
        /// Runs step -1 of the handler. If SendResult has already run, Success is true and that
        /// step does nothing.
        /// </summary>
        internal void Terminate()
        {
            State = -1;
        }

        /// <summary>
        /// Sets Success first, so a later Terminate stays silent, then raises each result event
        /// that has subscribers. Handlers call it at their end step.
        /// </summary>
        protected virtual void SendResult(CommResult result)
        {
            Success = true;
            if (OnResult != null)
                OnResult(result);
            // Only conversations that were given an ID raise the unique event.
            if (ID != null && OnResultUnique != null)
                OnResultUnique(result, ID);
            if (OnResultTag != null)
                OnResultTag(result, this.Tag);
            if (OnResultSenderTag != null)
                OnResultSenderTag(this, result, this.Tag);
        }
        public bool Handled {
            get { return handled; }
            set { handled = value; }
        }
        private bool handled;
        /// <summary>
        /// Sender name from the constructor, passed as the speaker with every FloatBit line.
        /// </summary>
        public string thisName;
        private Sim simulation;
        /// <summary>
        /// Read by F_DispatcherCallsNeighbour for its NEIGHBOUR entry when step 1 runs, so it must
        /// be assigned before that step.
        /// </summary>
        public Dictionary<string, string> macros;
    }
}
