/*
 * One scheduled piece of track work, either a catenary earthing or a plain track possession,
 * carried out through radio conversations with the dispatcher. EngineeringWorks polls each item.
 * Once StartTime has passed and ConditionsMet holds, it sets Calling and calls InitiateCall, whose
 * answer arrives in c_OnResult. Once EndTime has passed on an active item, it marks the item
 * Complete and calls EndCall, whose answer arrives in c_OnResultEnd. Allow earths the catenary
 * group or grants possession and raises started; the closing Ack undoes that and raises completed.
 * The Calling, Active, Complete and Stale flags gate each of these steps.
 */
using System;
using System.Collections.Generic;
using Common.Helpers;
using RenviRen.Comm;

namespace RenviRen.GamePlay
{
    /// <summary>
    /// Signatures for the list-level events that EngineeringWorks raises when an item is scheduled,
    /// completed or started.
    /// </summary>
    public delegate void EngineeringWorksUpdated(EngineeringWorkItem item);
    public delegate void EngineeringWorksCompleted(EngineeringWorkItem item);
    public delegate void EngineeringWorksStarted(EngineeringWorkItem item);

    /// <summary>
    /// Signatures for the per-item events; EngineeringWorks subscribes to both on each item it
    /// schedules and forwards them to its own events.
    /// </summary>
    public delegate void EngineeringStarted(EngineeringWorkItem item);
    public delegate void EngineeringCompleted(EngineeringWorkItem item);
    public enum EngineeringWorkType : int { CatenaryEarthing, Unspecified }

    public class EngineeringWorkItem
    {
        /// <summary>
        /// Set when a denied request is pushed so late that too little of the work window would
        /// remain; EngineeringWorks removes stale items on its next cull.
        /// </summary>
        private bool stale;

        /// <summary>
        /// Shared by every item and assigned by the EngineeringWorks constructor. Loc,
        /// InitiateCall, EndCall and the denial handling all read it, so no item can place a call
        /// before that assignment.
        /// </summary>
        public static RenviRen.Simulation.Sim simulation;
        public LocalizationAgent Loc { get { return simulation.Loc; } }

        public bool Stale
        {
            get { return stale; }
            set { stale = value; }
        }

        public event EngineeringStarted started;
        public event EngineeringCompleted completed;

        private DateTime startTime;
        private DateTime endTime;
        private Track site;
        private EngineeringWorkType type;   //either catenary or simple

        /// <summary>
        /// Active is set once the request is allowed. Calling is set while a conversation is
        /// outstanding, so the poller starts no second one. Complete is set once the end of the
        /// work has been handled.
        /// </summary>
        private bool active;
        private bool calling;
        private bool complete;

        /// <summary>
        /// Given a fresh value in the constructor, so two items with identical times and site still
        /// differ by ID.
        /// </summary>
        Guid id;

        #region get set
        public DateTime StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        public DateTime EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        public Track Site
        {
            get { return this.site; }
            set { this.site = value; }
        }

        public bool Active
        {
            get { return this.active; }
            set { this.active = value; }
        }

        public EngineeringWorkType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public bool Calling
        {
            get { return this.calling; }
            set { this.calling = value; }
        }

        public bool Complete
        {
            get { return this.complete; }
            set { this.complete = value; }
        }

        public System.Guid ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// New items start neither active nor complete; Calling and Stale keep their default of
        /// false.
        /// </summary>
        public EngineeringWorkItem(DateTime StartTime, DateTime EndTime, Track Site, EngineeringWorkType type)
        {
            this.Site = Site;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.Type = type;
            this.Active = false;
            this.Complete = false;
            this.ID = Guid.NewGuid();
        }
        #endregion
        #region props
        /// <summary>
        /// Checked by the poller before a request is made. Every test runs, and any single failure
        /// leaves the result false: a neighbouring section that exists and is occupied, the item
        /// already active or complete, any route set over the site, or the site itself occupied.
        /// </summary>
        public bool ConditionsMet
        {
            get
            {
                bool retval = true;

                //if no auto sig either side, #AUTO SIG#
                if (this.Site.sectionLeft != null && site.sectionLeft.IsSectionOccupied)
                    retval = false;

                if (site.sectionRight != null && site.sectionRight.IsSectionOccupied)
                    retval = false;

                //can't be already active/complete
                if (this.Active || this.Complete)
                    retval = false;

                //if routes are set, or the track is occupied, fail
                if (this.Site.RouteCount > 0 || this.Site.Occupied)
                    retval = false;

                return retval;
            }
        }
        #endregion
        /// <summary>
        /// One display line: start and end through DateHelper.Format, tab separated, then the
        /// site's friendly name, with a marker appended only for catenary earthing.
        /// </summary>
        public override string ToString()
        {
            return "Start: " + DateHelper.Format(this.StartTime) + "\tEnd: " + DateHelper.Format(this.EndTime) + "\tSite: " + this.Site.FriendlyName + (this.type == EngineeringWorkType.CatenaryEarthing ? "   *** Catenary Earthing ***" : "");
        }

        #region calls
        /// <summary>
        /// Opens the start conversation for this item's kind. Both branches fill the same THISBOX,
        /// NAME and TRACK macros; catenary earthing also adds GROUP from the site's catenary group,
        /// so that branch needs Site.CatenaryGroup to be set. The call goes to the phone the
        /// simulation maps to the site, from the track transceiver to the dispatcher, and its
        /// answer comes back through c_OnResult.
        /// </summary>
        internal void InitiateCall()
        {
            if (this.Type == EngineeringWorkType.CatenaryEarthing)
            {
                CommConversation conversation = new CommConversation(
                    CommConversation.ConversationType.EngineeringManagerRequestsCatenaryEarthing,
                    Loc.Get(42, "worker"),
                    Loc.Get(00, "Dispatcher") + " " + simulation.ThisBox,
                    simulation);

                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                conversation.macros.Add("NAME", simulation.RandomName.ToString());
                conversation.macros.Add("TRACK", this.site.FriendlyName);
                conversation.macros.Add("GROUP", Site.CatenaryGroup.Name);

                conversation.OnResult += new RenviRen.Comm.CommConversation.CommConversationResult(c_OnResult);

                conversation.Call(simulation.TranslateTrackToPhone(Site), RenviRen.Comm.CommSystem.Transceivers.Track,
                    RenviRen.Comm.CommSystem.Transceivers.Dispatcher);
            }
            else
            {
                CommConversation conversation = new CommConversation(
                    CommConversation.ConversationType.EngineeringManagerRequestsTrackPossession,
                    Loc.Get(42, "worker"),
                    Loc.Get(00, "Dispatcher") + " " + simulation.ThisBox,
                    simulation);

                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                conversation.macros.Add("NAME", simulation.RandomName.ToString());
                conversation.macros.Add("TRACK", this.Site.FriendlyName);

                conversation.OnResult += new RenviRen.Comm.CommConversation.CommConversationResult(c_OnResult);

                conversation.Call(simulation.TranslateTrackToPhone(Site), RenviRen.Comm.CommSystem.Transceivers.Track,
                    RenviRen.Comm.CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Answer to the start request. Calling is cleared first so that after a denial the poller
        /// may ask again. Indeterminate sets Calling again at once because the same request is
        /// repeated straight away.
        /// </summary>
        void c_OnResult(CommConversation.CommResult result)
        {
            this.Calling = false;

            if (this.Type == EngineeringWorkType.CatenaryEarthing)
            {
                if (result == RenviRen.Comm.CommConversation.CommResult.Allow)
                {
                    this.Active = true;
                    Site.CatenaryGroup.Earth();
                    // Approval updates the salary with ApprovedEngWorks before started is raised,
                    // in both branches.
                    simulation.salary.Update(RenviRen.UI.Salary.SalaryValues.ApprovedEngWorks);

                    if (this.started != null)
                        this.started(this);
                }

                // A denial moves StartTime to now plus 120 to 239 seconds. The item stays pending
                // only if six minutes, from (30 - 6) / 4 in integer minutes, still fit before
                // EndTime; otherwise it becomes stale. For example, asked at 10:00:00 with a 150
                // second wait, the new start is 10:02:30, so an EndTime of 10:20 keeps it pending
                // while an EndTime of 10:05 makes it stale.
                if (result == CommConversation.CommResult.Deny)
                {
                    Random random = new Random();
                    int waitTime = random.Next(120, 240);
                    this.StartTime = simulation.timer.Now.AddSeconds(waitTime);

                    if ((this.StartTime.AddMinutes((EngineeringWorks.TIMERANGEEND - EngineeringWorks.TIMERANGESTART) / 4)) < this.EndTime)
                        this.Active = false;
                    else
                        this.Stale = true;
                }

                // An unresolved conversation is placed again at once, with Calling kept set.
                if (result == CommConversation.CommResult.Indeterminate)
                {
                    this.Calling = true;
                    this.InitiateCall();
                }
            }
            else
            {
                if (result == RenviRen.Comm.CommConversation.CommResult.Allow)
                {
                    this.Active = true;
                    Site.PossessionGiven = true;
                    simulation.salary.Update(RenviRen.UI.Salary.SalaryValues.ApprovedEngWorks);

                    if (this.started != null)
                        this.started(this);
                }

                // Same rescheduling rule as for catenary earthing.
                if (result == CommConversation.CommResult.Deny)
                {
                    Random random = new Random();
                    int waitTime = random.Next(120, 240);
                    this.StartTime = simulation.timer.Now.AddSeconds(waitTime);

                    if ((this.StartTime.AddMinutes((EngineeringWorks.TIMERANGEEND - EngineeringWorks.TIMERANGESTART) / 4)) < this.EndTime)
                        this.Active = false;
                    else
                        this.Stale = true;
                }

                if (result == CommConversation.CommResult.Indeterminate)
                {
                    this.Calling = true;
                    this.InitiateCall();
                }
            }
        }

        /// <summary>
        /// Answer to the closing conversation started by EndCall. Ack undoes what the start did,
        /// unearthing the catenary group or withdrawing possession from the site, and then raises
        /// completed. Indeterminate places the closing conversation again. Other results leave the
        /// item as it is.
        /// </summary>
        void c_OnResultEnd(CommConversation.CommResult result)
        {
            if (this.Type == EngineeringWorkType.CatenaryEarthing)
            {
                if (result == CommConversation.CommResult.Ack)
                {
                    Site.CatenaryGroup.UnEarth();

                    if (this.completed != null)
                        this.completed(this);
                }
                if (result == CommConversation.CommResult.Indeterminate)
                {
                    this.EndCall();
                }
            }
            else
            {
                if (result == CommConversation.CommResult.Ack)
                {
                    this.Active = true;
                    Site.PossessionGiven = false;

                    if (this.completed != null)
                        this.completed(this);
                }
                if (result == CommConversation.CommResult.Indeterminate)
                {
                    this.EndCall();
                }
            }
        }

        /// <summary>
        /// Opens the closing conversation; the poller marks the item Complete and inactive before
        /// calling this. Calling is cleared here rather than when the answer arrives. The macros
        /// match those of InitiateCall, with GROUP again added only for catenary earthing.
        /// </summary>
        internal void EndCall()
        {
            this.Calling = false;

            if (this.Type == EngineeringWorkType.CatenaryEarthing)
            {
                //now to end the call
                CommConversation conversation = new CommConversation(
                    CommConversation.ConversationType.EngineeringManagerEndsCatenaryEarthing,
                    Loc.Get(42, "worker"),
                    Loc.Get(00, "Dispatcher") + " " + simulation.ThisBox,
                    simulation);

                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                conversation.macros.Add("NAME", simulation.RandomName.ToString());
                conversation.macros.Add("TRACK", this.site.FriendlyName);
                conversation.macros.Add("GROUP", Site.CatenaryGroup.Name);

                conversation.OnResult += new RenviRen.Comm.CommConversation.CommConversationResult(c_OnResultEnd);

                conversation.Call(simulation.TranslateTrackToPhone(Site), RenviRen.Comm.CommSystem.Transceivers.Track,
                    RenviRen.Comm.CommSystem.Transceivers.Dispatcher);
            }
            else
            {
                //now to end the call
                CommConversation conversation = new CommConversation(
                    CommConversation.ConversationType.EngineeringManagerEndsTrackPossession,
                    Loc.Get(42, "worker"),
                    Loc.Get(00, "Dispatcher") + " " + simulation.ThisBox,
                    simulation);

                conversation.macros = new Dictionary<string, string>();
                conversation.macros.Add("THISBOX", simulation.ThisBox);
                conversation.macros.Add("NAME", simulation.RandomName.ToString());
                conversation.macros.Add("TRACK", this.Site.FriendlyName);

                conversation.OnResult += new RenviRen.Comm.CommConversation.CommConversationResult(c_OnResultEnd);

                conversation.Call(simulation.TranslateTrackToPhone(Site), RenviRen.Comm.CommSystem.Transceivers.Track,
                    RenviRen.Comm.CommSystem.Transceivers.Dispatcher);
            }
        }
        #endregion
    }
}
