/*
 * Keeps the day's train timetable loaded from a database table, turns due entries into trains on
 * their entry tracks, and runs the radio conversations with neighbouring dispatchers about those
 * trains. The constructor loads the current weekday's rows through AddItems, which also adds
 * random delays and randomly cloned extra trains. Update is called repeatedly: it prunes spawned
 * or stale entries, raises delay notices, calls UpdateForSpawning, and once after 23:00 loads the
 * next day's rows. When an entry cannot spawn, its retry time and its alternative-track or
 * direction-change requests are kept on the item itself. The conversation result handlers find
 * that item again either through the conversation tag or through a GUID key stored in two
 * hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;

using System.Data.OleDb;
using Microsoft.Win32;
using System.Data;
using System.Configuration;

using Common.Parsing;
using Common.Debug;
using Common.Helpers;

using RenviRen.Comm;
using RenviRen.Simulation;
using RenviRen.Vehicles;


namespace RenviRen.TimeTable
{
    public class Schedule
    {
        #region fields

        /// <summary>
        /// Working set of timetable entries. Rows start in the database's entry-time order, and
        /// extras are inserted by ExpectedTime, so the list is only roughly time-ordered. Update
        /// removes entries once they are Spawned or Stale.
        /// </summary>
        List<TimeTableItem> table;

        /// <summary>
        /// Scratch copy of table sorted by EntryPoint_time. SortTable rebuilds it from scratch on
        /// every use, so it is valid only straight after that call; each lookup of a previous or
        /// next train calls SortTable first.
        /// </summary>
        List<TimeTableItem> sortedTable;

        Sim simulation;
        DBXFer transfer;
        /// <summary>
        /// The time passed to the last AddItems call. That is the current time on construction, and
        /// one hour ahead of the clock after the late-night load.
        /// </summary>
        public DateTime LastAdded;
        /// <summary>
        /// Set once the next day's rows have been loaded after 23:00, so the load runs only once
        /// per night. It is cleared during the midnight hour, which lets the next night load again.
        /// </summary>
        bool lateNightTripWire;

        ApplicationSettingsBase settings;

        /// <summary>
        /// Both tables are keyed by the GUID string given to a conversation's ID.
        /// spawnAttemptAlternatives maps it to a pair {offered Track, TimeTableItem}.
        /// dirChangeConversations maps it to the item whose direction change was requested. Entries
        /// are added here but never removed.
        /// </summary>
        Hashtable spawnAttemptAlternatives, dirChangeConversations;

        /// <summary>
        /// Shared generator used only by the delay code; all other randomness comes from
        /// simulation.RandomProvider.
        /// </summary>
        static Random random = null;

        #endregion
        #region properties

        public Common.Helpers.LocalizationAgent Loc
        {
            get { return simulation.Loc; }
        }

        /// <summary>
        /// Creates the shared generator on first access and returns that same instance afterwards.
        /// </summary>
        static Random Rand
        {
            get
            {
                if (random == null) random = new Random();
                return random;
            }
        }

        #endregion
        #region events

        /// <summary>
        /// Raised by Spawn after a new consist has been added to the simulation's consist list.
        /// </summary>
        public event OnSpawn OnSpawn;
        /// <summary>
        /// Raised by Update in the early start-up window with the delayed item and either the
        /// previous same-neighbour, non-extra item or null.
        /// </summary>
        public event OnPushToNoteForm PushToNoteForm;

        #endregion
        #region handlers

        /// <summary>
        /// Finds the nearest earlier non-extra entry, in entry-time order, that comes from the same
        /// neighbour, and places a call naming it as PREV. If there is none, it places the variant
        /// of the call that has no previous train. Example: sorted [A west, B east, C west] and C
        /// is delayed. The search starts at B, which is east and is skipped, then reaches A, which
        /// matches, so PREV is A.
        /// </summary>
        private void AnnounceDelayed(TimeTableItem item)
        {
            SortTable();
            // IndexOf runs on the freshly sorted copy. If the item is not in table, i is -1 and j
            // is -2, so the no-previous branch runs straight away.
            int i = sortedTable.IndexOf(item);
            string neighbour = simulation.NeighbourName(item.EntryPoint);
            int j = i - 1;

            // found stops the walk on a match and tooBig stops it once the walk passes the start
            // of the list. Either way, exactly one call is placed per invocation.
            bool found = false, tooBig = false;

            while (!found && !tooBig)
            {
                if (j < 0)
                {
                    tooBig = true;
                    // No earlier train from this neighbour exists, so the call announces the delay
                    // without a PREV macro.
                    var termCon = new CommConversation(
                        CommConversation.ConversationType.NeighbourNotifiesDelayNoPrev,
                        simulation.Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                        simulation.Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                        simulation);

                    termCon.macros = new Dictionary<string, string>();
                    termCon.macros.Add("THISBOX", simulation.ThisBox);
                    termCon.macros.Add("TRAIN", item.Train_ID);
                    termCon.macros.Add("NEIGHBOUR", StringHelper.TitleCase(neighbour));
                    // The delay is rounded to whole minutes with a leading plus sign: 7.6 gives
                    // "+8". Math.Round rounds halves to even, so 6.5 gives "+6" and 7.5 gives
                    // "+8".
                    termCon.macros.Add("DELAY", "+" + ((int)Math.Round(item.MinutesDelayed)).ToString());

                    // The tag carries the title-cased neighbour name, so the result handler can
                    // call the same party again.
                    termCon.Tag = StringHelper.TitleCase(neighbour);
                    termCon.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(neighbourCallsAboutDelayed);
                    termCon.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
                }
                else
                {
                    TimeTableItem before = sortedTable[j];
                    // Extra trains are skipped as references, so PREV is always a timetabled train
                    // from the same neighbour.
                    if (simulation.NeighbourName(before.EntryPoint) == neighbour && (!before.Extra))
                    {
                        found = true;
                        CommConversation c = new CommConversation(CommConversation.ConversationType.NeighbourNotifiesDelay,
                            simulation.Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                            simulation.Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(neighbour),
                            simulation);

                        c.macros = new Dictionary<string, string>();
                        c.macros.Add("THISBOX", simulation.ThisBox);
                        c.macros.Add("TRAIN", item.Train_ID);
                        c.macros.Add("PREV", before.Train_ID);
                        c.macros.Add("NEIGHBOUR", StringHelper.TitleCase(neighbour));
                        c.macros.Add("DELAY", "+" + ((int)Math.Round(item.MinutesDelayed)).ToString());
                        c.Tag = StringHelper.TitleCase(neighbour);

                        c.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(neighbourCallsAboutDelayed_and_Previous);
                        c.Call(StringHelper.TitleCase(neighbour), CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
                    }
                    else
                    {
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// When the result is Indeterminate, the handler re-attaches itself and calls the same
        /// neighbour again, so the no-previous notice is repeated until a definite result arrives.
        /// Any other result ends the exchange without further action.
        /// </summary>
        private void neighbourCallsAboutDelayed(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(neighbourCallsAboutDelayed);
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Retry handler for the notice that names a previous train. It behaves the same way: on
        /// Indeterminate it re-attaches itself and redials the neighbour stored in Tag.
        /// </summary>
        private void neighbourCallsAboutDelayed_and_Previous(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                conversation.OnResultSenderTag += new CommConversation.CommConversationResultWithSenderAndTag(neighbourCallsAboutDelayed_and_Previous);
                conversation.Call((string)conversation.Tag, CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
            }
        }

        /// <summary>
        /// Tells the neighbour that next, an extra or FAC entry due after current on the same entry
        /// point, is coming. The message describes next's type, traction and destination, and names
        /// the train now entering.
        /// </summary>
        private void AnnounceArrivingExtraTrain(TimeTableItem next, TimeTableItem current)
        {
            string trainType = "";
            Track track = simulation.TrackByDescription(next.EntryPoint);
            // The neighbour is resolved through the track's description rather than the raw
            // EntryPoint string, so next.EntryPoint must name an existing track.
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(track.Description));

            CommConversation conv = new CommConversation(
                CommConversation.ConversationType.NeighbourNotifiesArrivingExtra,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                simulation);

            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("NEIGHBOUR", neighbourLetter);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            // Example: Train_Type "IC" and Train_ID "66012". If the physics model needs catenary
            // and has a front pantograph only, the result is "IC 66012 E"; with other catenary
            // stock it is "ET"; without catenary it is "D". A FAC entry then gets " (FAC)"
            // appended.
            trainType = next.Train_Type + " " + next.Train_ID;
            if (simulation.consistList.ConsistPhysics(next.TrainModel).NeedsCatenary)
            {
                if (simulation.consistList.ConsistPhysics(next.TrainModel).HasFrontPantoOnly)
                {
                    trainType += " E";
                }
                else
                {
                    trainType += " ET";
                }
            }
            else
            {
                trainType += " D";
            }

            if (next.FAC)
            {
                trainType += " (FAC)";
            }

            conv.macros.Add("TRAIN", trainType);
            conv.macros.Add("CURRENT", current.Train_ID);
            conv.macros.Add("DESTINATION", next.End_NX);

            // Both items are packed into the tag so that an Indeterminate result can rebuild the
            // same announcement on a new conversation.
            object[] tag = new object[] { next, current };

            conv.Tag = tag;
            conv.OnResultTag += new CommConversation.CommConversationResultWithTag(onResultNotifyArrivingExtra);

            conv.Call(neighbourLetter, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Retries by starting a whole new conversation through AnnounceArrivingExtraTrain; results
        /// other than Indeterminate need no action.
        /// </summary>
        private void onResultNotifyArrivingExtra(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] args = (object[])tag;
                AnnounceArrivingExtraTrain((TimeTableItem)args[0], (TimeTableItem)args[1]);
            }
        }

        /// <summary>
        /// Tells the neighbour that a train whose delay was announced earlier has now entered.
        /// MINUTES is the current clock minute padded to two digits, so 14:05 gives "05".
        /// </summary>
        private void AnnounceArrivingDelayed(TimeTableItem next)
        {
            Track track = simulation.TrackByDescription(next.EntryPoint);
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(track.Description));

            CommConversation conv = new CommConversation(
                CommConversation.ConversationType.NeighbourNotifiesArrivingDelayed,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                simulation);

            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("NEIGHBOUR", neighbourLetter);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            if(next.FAC) conv.macros.Add("TRAIN", "FAC " + next.Train_ID);
            else conv.macros.Add("TRAIN", next.Train_ID);
            conv.macros.Add("MINUTES", simulation.timer.Now.Minute.ToString("00"));
            conv.Tag = next;
            conv.OnResultTag += new CommConversation.CommConversationResultWithTag(onResultNotifiedDelay);

            conv.Call(neighbourLetter, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Indeterminate repeats the whole announcement with the same item; any other result ends
        /// it.
        /// </summary>
        private void onResultNotifiedDelay(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
                AnnounceArrivingDelayed((TimeTableItem)tag);
        }

        /// <summary>
        /// Announces a FAC entry that has just spawned. The caller names here are the localized
        /// word alone, without the neighbour name. DEPTIME is the current minute without padding,
        /// so 14:05 gives "5".
        /// </summary>
        private void AnnounceArrivingFACTrain(TimeTableItem current)
        {
            Track track = simulation.TrackByDescription(current.EntryPoint);
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(track.Description));

            CommConversation conv = new CommConversation(
                CommConversation.ConversationType.NeighbourNotifiesArrivingFAC,
                Loc.Get(0u, "Dispatcher"),
                Loc.Get(0u, "Dispatcher"),
                simulation);

            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("NEIGHBOUR", neighbourLetter);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            conv.macros.Add("TRAIN", current.Train_ID);
            conv.macros.Add("DEPTIME", simulation.timer.Now.Minute.ToString());

            // The item is wrapped in a one-element array; onResultNotifyArrivingFAC unpacks it
            // from that array.
            object[] tag = new object[] { current };
            
            conv.Tag = tag;
            conv.OnResultTag += new CommConversation.CommConversationResultWithTag(onResultNotifyArrivingFAC);

            conv.Call(neighbourLetter, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// On Indeterminate, repeats the FAC announcement for the same item using a new
        /// conversation.
        /// </summary>
        private void onResultNotifyArrivingFAC(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] args = (object[])tag;
                AnnounceArrivingFACTrain((TimeTableItem)args[0]);
            }
        }

        /// <summary>
        /// Builds the same kind of announcement as AnnounceArrivingDelayed: TRAIN is prefixed with
        /// "FAC " when the entry is flagged, and MINUTES is the padded current minute.
        /// Indeterminate results are retried through onResultNotifiedFAC.
        /// </summary>
        private void AnnounceArrivingFAC(TimeTableItem next)
        {
            Track track = simulation.TrackByDescription(next.EntryPoint);
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(track.Description));

            CommConversation conv = new CommConversation(
                CommConversation.ConversationType.NeighbourNotifiesArrivingDelayed,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                Loc.Get(0u, "Dispatcher") + " " + neighbourLetter,
                simulation);

            conv.macros = new Dictionary<string, string>();
            conv.macros.Add("NEIGHBOUR", neighbourLetter);
            conv.macros.Add("THISBOX", simulation.ThisBox);
            if (next.FAC) conv.macros.Add("TRAIN", "FAC " + next.Train_ID);
            else conv.macros.Add("TRAIN", next.Train_ID);
            conv.macros.Add("MINUTES", simulation.timer.Now.Minute.ToString("00"));
            conv.Tag = next;
            conv.OnResultTag += new CommConversation.CommConversationResultWithTag(onResultNotifiedFAC);

            conv.Call(neighbourLetter, CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Retries AnnounceArrivingFAC with the item stored in the tag when the result is
        /// Indeterminate.
        /// </summary>
        private void onResultNotifiedFAC(CommConversation.CommResult result, object tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
                AnnounceArrivingFAC((TimeTableItem)tag);
        }

        /// <summary>
        /// Called right after a spawn when the first section ahead of the new train calls in for
        /// trains. SPAWNTRACK gives the track's friendly name. The tag holds the timetable item so
        /// that a retry can rebuild the call from it.
        /// </summary>
        private void CallDispatcherAboutSpawnedTrain(Track spawntrack, Consist train, TimeTableItem

            item)
        {
            CommConversation convo = new CommConversation(CommConversation.ConversationType.NeighbourNotifiesSingleLineArrival,
                Loc.Get(0u, "Dispatcher") + " " + StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)),
                StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)),
                simulation);

            convo.macros = new Dictionary<string, string>();
            convo.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)));
            convo.macros.Add("TRAIN", train.ID);
            convo.macros.Add("THISBOX", simulation.ThisBox);
            convo.macros.Add("SPAWNTRACK", spawntrack.FriendlyName);
            convo.OnResultTag += new CommConversation.CommConversationResultWithTag(conversationDispatcherCallAboutArrivingSingleLine_OnResult);

            convo.Tag = item;
            convo.Call(StringHelper.TitleCase(simulation.NeighbourName(spawntrack.Description)),
                CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// On Indeterminate, looks up the track again by the item's EntryPoint and the consist by
        /// its Train_ID, then places the call once more.
        /// </summary>
        private void conversationDispatcherCallAboutArrivingSingleLine_OnResult(CommConversation.CommResult result, object Tag)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                TimeTableItem i = (TimeTableItem)Tag;
                CallDispatcherAboutSpawnedTrain(simulation.TrackByDescription(i.EntryPoint), simulation.consistList.WithID(i.Train_ID), i);
            }
        }

        /// <summary>
        /// Asks the neighbour to change the direction of the block ahead of spawntrack, and offers
        /// the neighbour an alternative track. The GUID key is stored in both hashtables, so the
        /// result handler can find the waiting item and the offered track.
        /// </summary>
        private void RequestDirectionChange(TimeTableItem item, Track spawntrack)
        {
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint));
            // The alternative is chosen while excluding every track already listed in the item's
            // AttemptedTracks.
            Track alternativeTrack = simulation.Alternative(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks);

            CommConversation convo = new CommConversation(CommConversation.ConversationType.NeighbourRequestsDirectionChange,
                neighbourLetter, Loc.Get(0u, "Dispatcher") + " " + neighbourLetter, simulation);

            convo.macros = new Dictionary<string, string>();
            convo.macros.Add("TRAIN", item.Train_ID);
            convo.macros.Add("THISBOX", simulation.ThisBox);
            convo.macros.Add("TRACK", spawntrack.FriendlyName);
            convo.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)));
            convo.macros.Add("ALTERNATIVE", alternativeTrack.FriendlyName);
            // BLOCK names the section on the side the track spawns toward, which is the block
            // whose direction flag prevents the spawn.
            if (spawntrack.SpawnDirection == Direction.Left)
                convo.macros.Add("BLOCK", spawntrack.Section(RenviRen.Vehicles.Direction.Left).Description);
            else
                convo.macros.Add("BLOCK", spawntrack.Section(RenviRen.Vehicles.Direction.Right).Description);


            // A fresh GUID string serves both as the conversation ID and as the hashtable key. The
            // result handler receives it back as its ID argument.
            string tid = Guid.NewGuid().ToString();
            convo.ID = tid;
            object[] odArr = new object[2];
            odArr[0] = alternativeTrack;
            odArr[1] = item;
            spawnAttemptAlternatives.Add(tid, odArr);
            dirChangeConversations.Add(tid, item);
            convo.OnResultUnique += new CommConversation.CommConversationResultWithUniqueID(conversation_OnResultUniqueDirection);
            convo.Call(StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)),
                CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Every result clears DirChangeRequested so a new request can be made; only the retry
        /// delay differs: 30-60 s after Allow, 10-30 s after Indeterminate, 600-900 s after Deny.
        /// </summary>
        private void conversation_OnResultUniqueDirection(CommConversation.CommResult result, string ID)
        {
            // The item is found through dirChangeConversations. In the AllowAlternative branch,
            // the pair comes from spawnAttemptAlternatives, whose item is the same object stored
            // under the same key.
            TimeTableItem actualOne = (TimeTableItem)dirChangeConversations[ID];
         if (result == CommConversation.CommResult.Allow)
            {   
                actualOne.DirChangeRequested = false;
                actualOne.SpawnAttempts = 0;
                actualOne.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(30, 60));
            }

            object[] resarr;
            // AllowAlternative moves the item to the offered track. NextSpawnAttempt is set to
            // MinValue, so the next UpdateForSpawning pass tries the new track immediately.
            if (result == CommConversation.CommResult.AllowAlternative)
            {
                actualOne.DirChangeRequested = false;
                resarr = (object[])spawnAttemptAlternatives[ID];
                Track accepted = (Track)resarr[0];
                TimeTableItem item = (TimeTableItem)resarr[1];
                item.EntryPoint = accepted.Description;
                item.SpawnAttempts = 0;
                item.NextSpawnAttempt = DateTime.MinValue;
            }

            if (result == CommConversation.CommResult.Indeterminate)
            {
                actualOne.DirChangeRequested = false;
                actualOne.SpawnAttempts = 0;
                actualOne.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(10, 30));
            }

            if (result == CommConversation.CommResult.Deny)
            {
                actualOne.DirChangeRequested = false;
                actualOne.SpawnAttempts = 0;
                // Random.Next excludes its upper bound, so the Deny delay is 600 to 899 seconds,
                // roughly ten to fifteen minutes.
                actualOne.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(600, 900 ));
            }
        }

        /// <summary>
        /// Sets AltRequested before calling, so UpdateForSpawning does not ask again while this
        /// request is open. Only spawnAttemptAlternatives receives the GUID entry.
        /// </summary>
        private void RequestAltTrack(TimeTableItem item)
        {
            item.AltRequested = true;
            string neighbourLetter = StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint));
            Track alternativeTrack = simulation.Alternative(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks);

            CommConversation convo = new CommConversation(CommConversation.ConversationType.NeighbourRequestsAltTrack,
                neighbourLetter, Loc.Get(0u, "Dispatcher") + " " + neighbourLetter, simulation);
            convo.macros = new Dictionary<string, string>();
            convo.macros.Add("TRAIN", item.Train_ID);
            convo.macros.Add("THISBOX", simulation.ThisBox);
            convo.macros.Add("NEIGHBOUR", StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)));
            convo.macros.Add("ALTERNATIVE", alternativeTrack.FriendlyName);
            string tid = Guid.NewGuid().ToString();
            object[] odArr = new object[2];
            odArr[0] = alternativeTrack;
            odArr[1] = item;
            spawnAttemptAlternatives.Add(tid, odArr);
            convo.ID = tid;
            convo.OnResultUnique += new CommConversation.CommConversationResultWithUniqueID(conversation_OnResultUnique);
            convo.Call(StringHelper.TitleCase(simulation.NeighbourName(item.EntryPoint)),
                CommSystem.Transceivers.Neighbour, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Handles the neighbour's answer to an alternative-track request. Allow may move the item
        /// to the offered track, Deny keeps it on its own track with a long wait, and Indeterminate
        /// re-arms the request.
        /// </summary>
        private void conversation_OnResultUnique(CommConversation.CommResult result, string ID)
        {
            if (result == CommConversation.CommResult.Indeterminate)
            {
                object[] odArr = (object[])spawnAttemptAlternatives[ID];
                TimeTableItem oldOne = (TimeTableItem)odArr[1];
                // Setting SpawnAttempts to 14, one below the limit of 15 in UpdateForSpawning,
                // with AltRequested cleared and no wait, means the next failed attempt brings the
                // count to 15. That lets the request be made again at once, provided an
                // alternative still exists.
                oldOne.SpawnAttempts = 14;
                oldOne.NextSpawnAttempt = DateTime.MinValue;
                oldOne.AltRequested = false;
                oldOne.CouldNotSpawn = true;
            }

            if (result == CommConversation.CommResult.Allow)
            {
                bool canSpawn = false;
                object[] odArr = (object[])spawnAttemptAlternatives[ID];
                Track accepted = (Track)odArr[0];
                // The offered track is checked at the section it spawns into. If there is no such
                // section, nothing is changed.
                Section s1 = accepted.NextSection(accepted.SpawnDirection);
                
                if(s1 != null)
                {
                    // A section whose direction is already set is dangerous if a train occupies it
                    // or a route has been set into it, and accepting into it ends the game. If it
                    // is passive and clear, its direction is reset to Neutral so that BlockOK
                    // accepts it.
                    if (s1.DirectionFlag != Direction.Neutral)
                    {
                        if (s1.SectionType == Section.Type.Passive)
                        {
                            if (s1.IsSectionOccupied || s1.IsRouteSetIntoSection)
                            {
                                simulation.EndSevere(simulation.Loc.Get(19u, "Oh No!"), simulation.Loc.Get(17u, "OK"), simulation.Loc.Get(75u, "You have accepted a train on a collision course via a wrong line track.  You are FIRED!"));
                            }
                        }
                        if (!s1.IsSectionOccupied && !s1.IsRouteSetIntoSection && s1.SectionType == Section.Type.Passive)
                        {
                            s1.DirectionFlag = Direction.Neutral;
                            canSpawn = true;
                        }
                    }
                    else if (!s1.IsSectionOccupied && !s1.IsRouteSetIntoSection && s1.SectionType == Section.Type.Passive)
                    {
                        canSpawn = true;
                    }
                    // If canSpawn stays false, the item keeps its old entry point, retry time and
                    // flags.
                    if (canSpawn)
                    {
                        TimeTableItem item = (TimeTableItem)odArr[1];
                        // Changing EntryPoint makes the next spawn pass look up the accepted
                        // track. Because NextSpawnAttempt is MinValue, that pass tries the new
                        // track without waiting.
                        item.EntryPoint = accepted.Description;
                        item.SpawnAttempts = 0;
                        item.NextSpawnAttempt = DateTime.MinValue;
                        item.CouldNotSpawn = false;
                    }
                }
            }

            // On Deny, the item stays on its original entry track. The alternative slot is reused
            // to hold that track so its occupancy can be checked.
            if (result == CommConversation.CommResult.Deny)
            {
                object[] odArr = (object[])spawnAttemptAlternatives[ID];
                Track accepted = (Track)odArr[0];
                TimeTableItem item = (TimeTableItem)odArr[1];
                item.AltRequested = false;
                item.SpawnAttempts = 0;
                accepted = simulation.TrackByDescription(item.EntryPoint);
                // The wait depends on the original track: 180 to 299 seconds while it is occupied,
                // and 300 to 419 seconds when it is free. CouldNotSpawn is then set in both cases.
                if (accepted.Occupied)
                    item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(180, 300));
                else
                    item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(300, 420 ));
                item.CouldNotSpawn = true;
            }
        }

        #endregion
        #region init

        /// <summary>
        /// The simulation timer, settings and preferences must already be set up, because the
        /// constructor loads today's rows immediately through AddItems. That load also reads the
        /// DelaysUsed and ExtraTrains values.
        /// </summary>
        public Schedule(DBXFer transfer, Sim simulation, ApplicationSettingsBase settings)
        {
            this.settings = settings;
            table = new List<TimeTableItem>();
            sortedTable = new List<TimeTableItem>();
            this.simulation = simulation;
            this.transfer = transfer;
            spawnAttemptAlternatives = new Hashtable(256);
            dirChangeConversations = new Hashtable(256);
            // Next(0, 999) returns 0 to 998, so the first extra train number lies between 66000
            // and 66998.
            extraTrainsNumber = 66000 + simulation.RandomProvider.Next(0, 999);
            AddItems(DateHelper.GetDayOfWeek(simulation.timer.Now), simulation.timer.Now);
        }

        int extraTrainsNumber;

        /// <summary>
        /// The setter wraps numbers: any value of 67000 or more becomes 66000, so extra IDs stay
        /// within 66000 to 66999. Example: setting 66999 and then incrementing gives 67000, which
        /// is stored as 66000. Values below 66000 are kept as given.
        /// </summary>
        public int ExtraTrainsNumber
        {
            get { return extraTrainsNumber; }
            set
            {
                if (value < 67000)
                    extraTrainsNumber = value;
                else
                    extraTrainsNumber = 66000;
            }
        }
    

        /// <summary>
        /// Adds a new batch of timetable entries to the current table
        /// </summary>
        /// <param name="day">The day of the week that is to be added</param>
        private void AddItems(DateHelper.Day day, DateTime now)
        {
            // The query selects rows whose column named after the day is TRUE, ordered by entry
            // time, so each day's rows enter table in time order.
            OleDbDataReader reader = transfer.Command("SELECT * FROM TimeTable WHERE " + day + " = TRUE ORDER BY EntryPoint_time");
            while (reader.Read())
            {
                // Every column block follows the same pattern. A missing column makes GetOrdinal
                // throw IndexOutOfRangeException, which is rethrown as MissingField. A null in a
                // required column throws MissingData. Any of these exceptions stops the load, and
                // rows already added stay in table.
                int ID;
                TimeTableItem item = new TimeTableItem(simulation);

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                        ID = reader.GetInt32(reader.GetOrdinal("ID"));
                    else throw new TimeTableException("Field 'ID' cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'ID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("Train_ID")))
                        item.Train_ID = reader.GetString(reader.GetOrdinal("Train_ID"));
                    else throw new TimeTableException("Index " + ID + ": Train_ID cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Train_ID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("Train_Type")))
                        item.Train_Type = reader.GetString(reader.GetOrdinal("Train_Type"));
                    else throw new TimeTableException("Index " + ID + ": Train_Type cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Train_Type' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // Origin and Destination are optional, so a null leaves the item's default
                    // value in place.
                    if (!reader.IsDBNull(reader.GetOrdinal("Origin"))) item.Origin = reader.GetString(reader.GetOrdinal("Origin"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Origin' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("Destination"))) item.Destination = reader.GetString(reader.GetOrdinal("Destination"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Destination' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("End_Nx"))) item.End_NX = reader.GetString(reader.GetOrdinal("End_NX"));
                    else throw new TimeTableException("Index "+ID+": End_NX cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'End_NX' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // OriginalEntryPoint keeps the timetabled track, because EntryPoint can later
                    // be switched to an alternative track.
                    if (!reader.IsDBNull(reader.GetOrdinal("EntryPoint")))
                    {
                        item.EntryPoint = reader.GetString(reader.GetOrdinal("EntryPoint"));
                        item.OriginalEntryPoint = item.EntryPoint; 
                    }
                    else throw new TimeTableException("Index " + ID + ": EntryPoint cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'EntryPoint' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("EntryPoint_time")))
                        item.EntryPoint_time = reader.GetDateTime(reader.GetOrdinal("EntryPoint_time"));
                    else throw new TimeTableException("Index " + ID + ": EntryPoint_time cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'EntryPoint_time' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("Start_NX")))
                        item.Start_NX = reader.GetString(reader.GetOrdinal("Start_NX"));
                    else throw new TimeTableException("Index " + ID + ": Start_NX cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Start_NX' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // Speed is optional. When it is present it must lie between 30 and 140
                    // inclusive; values outside that range throw IncorrectData.
                    if (!reader.IsDBNull(reader.GetOrdinal("Speed")))
                    {
                        item.Speed = (Int16)reader.GetInt16(reader.GetOrdinal("Speed"));
                        if (item.Speed > 140)
                            throw new TimeTableException("Index " + ID + ": Speed cannot exceed 140km/h.", TimeTableException.Type.IncorrectData);
                        if (item.Speed < 30)
                            throw new TimeTableException("Index " + ID + ": Speed must be larger than 30.", TimeTableException.Type.IncorrectData);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Speed' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("CoupleWith"))) item.CoupleWith = reader.GetString(reader.GetOrdinal("CoupleWith"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'CoupleWith' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("CoupleNewID"))) item.CoupleNewID = reader.GetString(reader.GetOrdinal("CoupleNewID"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'CoupleNewID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("CoupleNewDirection"))) item.CoupleNewDirection = reader.GetString(reader.GetOrdinal("CoupleNewDirection"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'CoupleNewDirection' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("ReversalTrack"))) item.ReversalTrack = reader.GetString(reader.GetOrdinal("ReversalTrack"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'ReversalTrack' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // Lengte is required. It is read through Convert.ToInt32, so any numeric
                    // column type is accepted, and only values from 10 to 750 inclusive pass.
                    if (!reader.IsDBNull(reader.GetOrdinal("Lengte")))
                    {
                        item.TrainLength = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("Lengte")));
                        if (item.TrainLength > 750)
                            throw new TimeTableException("Index " + ID + ": Lengte cannot exceed 750m.", TimeTableException.Type.IncorrectData);
                        if (item.TrainLength < 10)
                            throw new TimeTableException("Index " + ID + ": Lengte must be larger than 5m.", TimeTableException.Type.IncorrectData);
                    }
                    else
                        throw new TimeTableException("Index " + ID + ": Lengte cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'Lengte' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("EngineeringTrain")))
                        item.IsEngineeringTrain = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("EngineeringTrain")));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'EngineeringTrain' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("IsFACTrain")))
                        item.FAC = Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("IsFACTrain")));
                    else throw new TimeTableException("Index " + ID + ": IsFACTrain cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'IsFACTrain' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("ExitPoint"))) item.HeadedTowards = reader.GetString(reader.GetOrdinal("ExitPoint"));
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'ExitPoint' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // TrainModel later selects the consist physics used both when spawning and
                    // when describing traction in the extra-train announcement.
                    if (!reader.IsDBNull(reader.GetOrdinal("TrainPhysicsModelID"))) item.TrainModel = reader.GetInt32(reader.GetOrdinal("TrainPhysicsModelID"));
                    else throw new TimeTableException("Index " + ID + ": TrainPhysicsModelID cannot have a null value.", TimeTableException.Type.MissingData);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'TrainPhysicsModelID' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                try
                {
                    // A null bound is treated as open-ended: MinValue for the start and MaxValue
                    // for the end.
                    DateTime PeriodStart = DateTime.MinValue;
                    DateTime PeriodEnd = DateTime.MaxValue;
                    bool PeriodOk = true;
                    if(!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                        PeriodStart = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    if(!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                        PeriodEnd = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));

                    // A row whose validity period does not contain the simulation start time is
                    // flagged Stale. It is still added to table, and the next Update removes it.
                    if (simulation.timer.StartTime >= PeriodStart && simulation.timer.StartTime <= PeriodEnd) PeriodOk = true;
                    else PeriodOk = false;
                    
                    if (!PeriodOk)
                    item.Stale = true;
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                #region addDelay
                // Only the time of day is kept from the database, and it is placed on now's date.
                // For example, a row at 08:15 loaded on day 61 of the year becomes MinValue plus
                // 08:15, then moved to now's year, then moved forward 60 days, then given 0 to 39
                // seconds of jitter. A stored time of exactly midnight means the train enters 10
                // seconds after now.
                if (item.EntryPoint != "ORDER")
                {
                    //Recalculate entry time
                    item.EntryPoint_time = DateTime.MinValue
                        + (item.EntryPoint_time.TimeOfDay.TotalSeconds == 0 ? now.TimeOfDay.Add(new TimeSpan(0, 0, 10)) : item.EntryPoint_time.TimeOfDay);
                    item.EntryPoint_time = item.EntryPoint_time.AddYears(now.Year - 1);
                    item.EntryPoint_time = item.EntryPoint_time.AddDays(now.DayOfYear - 1);
                    item.EntryPoint_time = item.EntryPoint_time.AddSeconds(simulation.RandomProvider.Next(0, 40));
                    // ExpectedTime keeps the undelayed time, while AddDelay shifts only
                    // EntryPoint_time. The delay notices in Update compare ExpectedTime against
                    // the clock; spawning uses EntryPoint_time.
                    item.ExpectedTime = item.EntryPoint_time;
                    if ((bool)settings.PropertyValues["DelaysUsed"].PropertyValue)
                        AddDelay(item);
                }
                else
                {
                    // ORDER rows are placed at 86399 seconds, 23:59:59 on now's date, so they sort
                    // after every other entry of that day. These rows carry the reversal and
                    // coupling data read by GetReversals and the coupling queries.
                    item.EntryPoint_time = DateTime.MinValue;
                    item.EntryPoint_time = item.EntryPoint_time.AddYears(now.Year - 1);
                    item.EntryPoint_time = item.EntryPoint_time.AddDays(now.DayOfYear - 1);
                    item.EntryPoint_time = item.EntryPoint_time.AddSeconds(86399);
                }
                #endregion

                #region platform stop times

                try
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("TimeTableStops")))
                    {
                        item.ParsePlatformStop(reader.GetString(reader.GetOrdinal("TimeTableStops")));
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTableException("Field 'TimeTableStops' not found in table 'TimeTable'", TimeTableException.Type.MissingField);
                }

                #endregion

                // The duplicate check relies on TimeTableItem's equality. FAC rows are kept at
                // random, with the chance set by the ExtraTrains preference: 0 or less gives 5%, 1
                // to 24 gives 25%, 25 to 49 gives 35%, 50 to 74 gives 45%, and 75 or more gives
                // 65%. Example: a setting of 30 keeps the row when Next(0, 100) returns 0 to 34.
                if(!table.Contains(item))
                {
                    if (item.FAC)
                    {
                        int extraSetting = (int)simulation.Prefs.PropertyValues["ExtraTrains"].PropertyValue;
                        int chanceToSpawn = 5;
                        if (extraSetting > 0 && extraSetting < 25) chanceToSpawn = 25;
                        else if (extraSetting >=25 && extraSetting < 50) chanceToSpawn = 35;
                        else if (extraSetting >= 50 && extraSetting < 75) chanceToSpawn = 45;
                        else if (extraSetting >= 75) chanceToSpawn = 65;
                        if (simulation.RandomProvider.Next(0, 100) < chanceToSpawn)
                            table.Add(item);
                    }
                    else
                    {
                        table.Add(item);
                    }
                }

                // Rows whose entry time, including any delay, has already passed are flagged
                // Stale. Update drops them on its next pass, so a mid-day load skips trains that
                // are already overdue.
                if (item.EntryPoint_time < simulation.timer.Now)
                    item.Stale = true;
            }
            LastAdded = now;
            reader.Close();
            // Extras are built after the reader is closed. They are cloned from everything in
            // table, including entries left from earlier loads.
            InsertExtraTrains();
        }

        #endregion
        #region extra trains
        private void InsertExtraTrains()
        {
            // The number of extras is round(Next(192, 288) × setting / 100). Example: a setting of
            // 50 with a draw of 240 gives 120 picks; a setting of 0 gives none.
            int extraSetting = (int)simulation.Prefs.PropertyValues["ExtraTrains"].PropertyValue;
            int numExtra = (int)Math.Round(simulation.RandomProvider.Next(192, 288) * (extraSetting / 100f));
            for (int i = 0; i < numExtra && table.Count > 0; i++)
            {
                // Nothing is picked from an empty table; picks that land on ORDER rows are
                // skipped, so fewer extras than numExtra may be made.
                int index = simulation.RandomProvider.Next(0, table.Count);
                // Picks that land on ORDER rows are skipped and not replaced. Stale rows can still
                // be picked, so the number of extras actually added varies.
                if (table[index].EntryPoint != "ORDER")
                {
                    //create the new one which we'll insert
                    TimeTableItem item = new TimeTableItem(table[index]);
                    // The extra is due 600 to 1799 seconds after the source's undelayed time,
                    // which is 10 to just under 30 minutes. EntryPoint_time is then reset to that
                    // value, so the source's delay is not carried over.
                    item.ExpectedTime = table[index].ExpectedTime.AddSeconds(simulation.RandomProvider.Next((int)new TimeSpan(0, 10, 0).TotalSeconds, (int)new TimeSpan(0, 30, 0).TotalSeconds));
                    item.EntryPoint_time = item.ExpectedTime;
                    item.CoupleNewDirection = "";
                    item.CoupleNewID = "";
                    item.CoupleWith = "";
                    item.FAC = false;
                    // The ID is taken before the increment. The property setter handles
                    // wrap-around once the numbers reach 67000.
                    item.Train_ID = (ExtraTrainsNumber).ToString();
                    item.Extra = true;
                    ExtraTrainsNumber++;
                    // A delay is rolled for the extra independently of its source, using the same
                    // settings.
                    if ((bool)settings.PropertyValues["DelaysUsed"].PropertyValue)
                        AddDelay(item);
                    if(!table.Contains(item))
                        InsertTimeTableItem(item);

                    // An extra whose time has already passed is still inserted but flagged Stale,
                    // so Update drops it on its next pass.
                    if (item.EntryPoint_time < simulation.timer.Now)
                        item.Stale = true;
                }
            }
        }

        /// <summary>
        /// Inserts the copy after the first adjacent pair whose ExpectedTimes bracket it, at the
        /// front if the first entry is already later, and otherwise at the end. Example: with
        /// [10:00, 10:20, 10:40], inserting 10:30 matches at i=1 and lands at index 2. With a
        /// single entry, the copy is always appended, and an empty table receives nothing. The
        /// caller guarantees that table is not empty.
        /// </summary>
        private void InsertTimeTableItem(TimeTableItem copy)
        {
            DateTime expected = copy.ExpectedTime;
            for (int i = 0; i < table.Count; i++)
            {
                if (i < table.Count - 1)
                {
                    if (table[i].ExpectedTime <= expected && table[i + 1].ExpectedTime >= expected)
                    {
                        table.Insert(i + 1, copy);
                        return;
                    }
                    // The front check runs only after the bracket test at i=0 has failed. A copy
                    // equal to the first time is therefore placed after it, and only a strictly
                    // earlier copy goes in front.
                    if (i == 0 && table[i].ExpectedTime >= expected)
                    {
                        table.Insert(0, copy);
                        return;
                    }
                }
                else
                {
                    table.Add(copy);
                    return;
                }
            }
        }

        #endregion
        #region delays

        /// <summary>
        /// With the Delays setting as a percentage chance, adds a small, medium or long delay to
        /// EntryPoint_time and records it in MinutesDelayed. Example: ratios 50/30/20 scale to
        /// bands ending at 50, 80 and 100, so a draw of 63 falls in the medium band. If all ratios
        /// are 0, the upscaling stays 1 and the split becomes 70/30/0.
        /// </summary>
        private void AddDelay(TimeTableItem item)
        {
            if (Rand.Next(100) < (int)settings.PropertyValues["Delays"].PropertyValue)
            {
                double smallRatio, mediumRatio, largeRatio;
                smallRatio = (int)settings.PropertyValues["SmallDelays"].PropertyValue;
                mediumRatio = (int)settings.PropertyValues["MediumDelays"].PropertyValue;
                largeRatio = (int)settings.PropertyValues["LongDelays"].PropertyValue;
                double total = smallRatio + mediumRatio + largeRatio;
                double upscaling = 1;
                if (total > 0)
                    upscaling = 100 / total;
                else
                {
                    smallRatio = 70;
                    mediumRatio = 30;
                    largeRatio = 0;
                }

                double smallMax = smallRatio * upscaling;
                double mediumMax = smallMax + (mediumRatio * upscaling);
                double largeMax = mediumMax + (largeRatio * upscaling);

                // 1 + Next(99) returns 1 to 99, so a band ending at 100 covers every draw above
                // mediumMax. The long band requires the draw to be strictly below largeMax.
                int randValue = (1 + Rand.Next(99));
                double addMinutes = 0;

                if (randValue <= smallMax)
                {
                    Point pt = (Point)settings.PropertyValues["SmallDelayRange"].PropertyValue;
                    addMinutes = RangeDelay(pt.X, pt.Y);
                }
                if (randValue > smallMax && randValue <= mediumMax)
                {
                    Point pt = (Point)settings.PropertyValues["MediumDelayRange"].PropertyValue;
                    addMinutes = RangeDelay(pt.X, pt.Y);
                }
                if (randValue > mediumMax && randValue < largeMax)
                {
                    Point pt = (Point)settings.PropertyValues["LongDelayRange"].PropertyValue;
                    addMinutes = RangeDelay(pt.X, pt.Y);
                }

                // If no band matched, addMinutes stays 0, so the item is neither delayed nor given
                // a MinutesDelayed value below 1.
                item.EntryPoint_time = item.EntryPoint_time.AddMinutes(addMinutes);
                item.MinutesDelayed = addMinutes;
            }
        }

        /// <summary>
        /// Returns minutes with thousandth precision from min up to, but not including, max.
        /// Example: (2, 5) draws Next(2000, 5000); a draw of 3417 gives 3.417 minutes. Random.Next
        /// throws ArgumentOutOfRangeException when min is greater than max.
        /// </summary>
        private double RangeDelay(int min, int max)
        {
            return ((Rand.Next(min * 1000, max * 1000))) / 1000.0;
        }

        #endregion
        #region update

        public void Update()
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the
            // following entry into slot i.
            int i = 0;
            while (i < table.Count)
            {
                TimeTableItem item = table[i];
                if (item.Spawned || item.Stale)
                    table.RemoveAt(i);
                else
                    i++;
            }

            // Nothing happens in the first 2 seconds of simulated time. From 2 to 5 seconds,
            // trains already late at start are sent to the note form. After 5 seconds, a non-extra
            // entry whose ExpectedTime has passed with at least one minute of delay gets a single
            // radio notice.
            foreach (TimeTableItem item in table)
            {
                if (simulation.timer.Now > simulation.timer.StartTime.AddSeconds(2))
                {
                    
                    if (simulation.timer.Now > simulation.timer.StartTime.AddSeconds(5))
                    {
                        if (item.ExpectedTime < simulation.timer.Now && (!item.DelayAnnounced) && item.MinutesDelayed >= 1 && !item.Extra)
                        {
                            item.DelayAnnounced = true;
                            AnnounceDelayed(item);
                        }
                    }
                    else
                    {
                        // This catches delays that straddle the start. Example: with a start at
                        // 08:00, a train expected at 07:55 but entering at 08:04 qualifies.
                        if (item.EntryPoint_time > simulation.timer.StartTime && item.ExpectedTime < simulation.timer.StartTime && (!item.DelayAnnounced))
                        {
                            SortTable();
                            int index = sortedTable.IndexOf(item);
                            string neighbour = simulation.NeighbourName(item.EntryPoint);
                            int j = index - 1;

                            bool found = false, tooBig = false;

                            // The walk is the same as in AnnounceArrivingDelayed: back through the
                            // sorted list to the nearest earlier non-extra entry from the same
                            // neighbour.
                            while (!found && !tooBig)
                            {
                                if (j < 0)
                                {
                                    tooBig = true;
                                    // DelayAnnounced is set only when a subscriber exists. Without
                                    // one, the same item is checked again on every call within the
                                    // window.
                                    if (PushToNoteForm != null)
                                    {
                                        PushToNoteForm(item, null);
                                        item.DelayAnnounced = true;
                                    }
                                }
                                else
                                {
                                    TimeTableItem before = sortedTable[j];
                                    if (simulation.NeighbourName(before.EntryPoint) == neighbour && (!before.Extra))
                                    {
                                        found = true;
                                        if (PushToNoteForm != null)
                                        {
                                            PushToNoteForm(item, before);
                                            item.DelayAnnounced = true;
                                        }
                                    }
                                    else
                                        j--;
                                }
                            }
                        }
                    }
                }
            }

            // Spawning runs after pruning, so entries spawned or flagged stale on this pass are
            // removed at the start of the next Update.
            UpdateForSpawning();

            // From 23:00 the rows for one hour ahead are loaded, which gives the next day's
            // weekday and date. Example: at 23:10 the load uses 00:10 of the following day, so
            // those entry times land on that date. The flag clears during hour 0.
            if (simulation.timer.Now.Hour >= 23)
            {
                if (!lateNightTripWire)
                {
                    AddItems(DateHelper.GetDayOfWeek(simulation.timer.Now.AddHours(1)), simulation.timer.Now.AddHours(1));
                    lateNightTripWire = true;
                }
            }
            if (lateNightTripWire)
            {
                if (simulation.timer.Now.Hour == 0)
                {
                    lateNightTripWire = false;
                }
            }
        }

        /// <summary>
        /// Returns the first entry after item in entry-time order that has the same EntryPoint, or
        /// null if there is none. If item is not in table, IndexOf returns -1 and the search starts
        /// from the beginning.
        /// </summary>
        private TimeTableItem Next(TimeTableItem item)
        {
            TimeTableItem next = null;
            SortTable();
            int i = sortedTable.IndexOf(item);
            bool searching = true;
            while (searching)
            {
                if (sortedTable.Count - 1 > i)
                {
                    if (sortedTable[i + 1].EntryPoint == item.EntryPoint)
                    {
                        next = sortedTable[i + 1];
                        searching = false;
                    }
                    else
                        i++;
                }
                else
                    searching = false;
            }
            return next;
        }

        /// <summary>
        /// Sets the direction of a block once a train has spawned onto it
        /// </summary>
        /// <param name="spawnTrack">The track in which the spawn occurred</param>
        private void SetBlockDirection(Track spawnTrack)
        {
            // Only a neutral, unlocked section on the spawn side takes the spawn direction.
            // Sections that are already directed or locked are left untouched.
            if (spawnTrack.SpawnDirection == Direction.Right)
                if (!spawnTrack.sectionRight.Locked && spawnTrack.sectionRight.DirectionFlag == Direction.Neutral)
                    spawnTrack.sectionRight.DirectionFlag = Direction.Right;
            if (spawnTrack.SpawnDirection == Direction.Left)
                if (spawnTrack.sectionLeft.DirectionFlag == Direction.Neutral && !spawnTrack.sectionLeft.Locked)
                    spawnTrack.sectionLeft.DirectionFlag = Direction.Left;
        }

        /// <summary>
        /// Handles a spawned train stopping or starting
        /// </summary>
        /// <param name="train"></param>
        private void spawning_onStopOrStart(Consist train)
        {
            // Passes every stop or start of a spawned train to the simulation.
            simulation.TrainMoved(train);
        }

        /// <summary>
        /// Used when a train is spawned into a track
        /// </summary>
        /// <param name="consist">The train that was spawned</param>
        /// <param name="spawntime">The time of the spawn</param>
        protected virtual void Spawn(Consist consist, DateTime spawntime)
        {
            // Listeners are notified only when at least one is attached.
            if (OnSpawn != null)
                OnSpawn(consist, spawntime);
        }

        #endregion

        private bool CanSpawn(Track track)
        {
            // Any one of the three conditions blocks the spawn: spawning disabled, wrong-line
            // working active, or the track occupied.
            bool ok = true;
            if (track.SpawningDisabled)
                ok = false;
            if (track.WrongLineWorkingIsActive)
                ok = false;
            if (track.Occupied)
                ok = false;
            return ok;
        }

        private bool BlockOK(Track track)
        {
            // The spawn-side section must be neutral or already set toward the spawn direction. A
            // cooperative section that is occupied also blocks the spawn. If the SpawnDirection is
            // neither Left nor Right, the result is false.
            bool ok = false;
            if (track.SpawnDirection == Direction.Right)
            {
                ok = track.sectionRight.DirectionFlag == track.SpawnDirection || track.sectionRight.DirectionFlag == Direction.Neutral;
                if (track.sectionRight.SectionType == Section.Type.Cooperative && track.sectionRight.IsSectionOccupied)
                    ok = false;
            }
            if (track.SpawnDirection == Direction.Left)
            {
                ok = track.sectionLeft.DirectionFlag == track.SpawnDirection || track.sectionLeft.DirectionFlag == Direction.Neutral;
                if (track.sectionLeft.SectionType == Section.Type.Cooperative && track.sectionLeft.IsSectionOccupied)
                    ok = false;
            }

            return ok;
        }

        private void SortTable()
        {
            sortedTable.Clear();
            for (int i = 0; i < table.Count; i++)
                sortedTable.Add(table[i]);
            // The comparison is on EntryPoint_time only. List.Sort is not stable, so entries with
            // equal times can change order between calls.
            sortedTable.Sort((TimeTableItem a, TimeTableItem b) =>
           {
               return a.EntryPoint_time.CompareTo(b.EntryPoint_time);
           });
        }

        /// <summary>
        /// Returns the pending reversal orders of the specified train
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public TimeTableItem[] GetReversals(string ID)
        {
            // Returns ORDER entries for the given train that are not stale and have a non-empty
            // ReversalTrack, in table order.
            List<TimeTableItem> results = new List<TimeTableItem>();
            for (int i = 0; i < table.Count; i++)
            {
                if (table[i].ReversalTrack != null)
                {
                    if (!table[i].Stale)
                        if (table[i].Train_ID == ID)
                            if (table[i].ReversalTrack.Length != 0)
                            {
                                if (table[i].EntryPoint == "ORDER")
                                    results.Add(table[i]);
                            }
                }
            }
            return results.ToArray();
        }

        public bool CoupleOrder(string ID_A, string ID_B)
        {
            // Returns true if any non-stale entry has Train_ID equal to ID_A or CoupleWith equal
            // to ID_B. The match test is the same one CoupleNewID and CoupleNewDirection use, so
            // all three read the first match in table order.
            bool val = false;
            foreach (TimeTableItem item in table)
            {
                if (!item.Stale)
                {
                    val = (item.Train_ID == ID_A || (item.CoupleWith == ID_A && item.Train_ID == ID_A) || item.CoupleWith == ID_B);
                    if (val)
                        break;
                }
            }
            return val;
        }

        public string CoupleNewID(string ID_A, string ID_B)
        {
            // Returns the first matching entry's CoupleNewID, or an empty string when nothing
            // matches.
            string val = "";
            foreach (TimeTableItem item in table)
            {
                if (!item.Stale)
                    if (item.Train_ID == ID_A || (item.CoupleWith == ID_A && item.Train_ID == ID_A) || item.CoupleWith == ID_B)
                    {
                        val = item.CoupleNewID;
                        break;
                    }
            }
            return val;
        }

        public RenviRen.Vehicles.Direction CoupleNewDirection(string ID_A, string ID_B)
        {
            // "left" in any letter case gives Left, and any other text gives Right. When no entry
            // matches, the result defaults to Left.
            RenviRen.Vehicles.Direction val = RenviRen.Vehicles.Direction.Left;
            foreach (TimeTableItem item in table)
            {
                if (!item.Stale)
                    if (item.Train_ID == ID_A || (item.CoupleWith == ID_A && item.Train_ID == ID_A) || item.CoupleWith == ID_B)
                    {
                        val = item.CoupleNewDirection.ToLower() == "left" ? RenviRen.Vehicles.Direction.Left : RenviRen.Vehicles.Direction.Right;
                        break;
                    }
            }
            return val;
        }

        internal void MarkReversalStale(string trainID, string track)
        {
            // Only the first ORDER entry with this train and reversal track is flagged Stale;
            // Update removes it later.
            for (int i = 0; i < table.Count; i++)
            {
                if (table[i].EntryPoint == "ORDER")
                {
                    if (table[i].ReversalTrack == track && table[i].Train_ID == trainID)
                    {
                        table[i].Stale = true;
                        return;
                    }
                }
            }
        }

        #region gets

        public List<TimeTableItem> GetUnspawned(int minutes)
        {
            // Returns entries due by now plus the given minutes, including overdue ones. Spawned,
            // stale and ORDER entries are excluded.
            DateTime limit = simulation.timer.Now.AddMinutes(minutes);
            List<TimeTableItem> results = new List<TimeTableItem>();
            foreach (TimeTableItem item in table)
            {
                if (!item.Spawned)
                {
                    if (!item.Stale)
                    {
                        if (!item.EntryPoint.StartsWith("ORDER"))
                        {
                            if (item.EntryPoint_time <= limit)
                            {
                                results.Add(item);
                            }
                        }
                    }
                }
            }
            return results;
        }

        public List<TimeTableItem> GetUnspawned(int minutes, int minTrains)
        {
            DateTime limit = simulation.timer.Now.AddMinutes(minutes);
            List<TimeTableItem> results = new List<TimeTableItem>();
            foreach (TimeTableItem item in table)
            {
                if (!item.Spawned)
                {
                    if (!item.Stale)
                    {
                        if (!item.EntryPoint.StartsWith("ORDER"))
                        {
                            // The first minTrains eligible entries, in table order, are included
                            // whatever their time, followed by any later ones due within the
                            // window. Example: with minTrains 3 and minutes 10, the result is the
                            // first three eligible entries plus any others due in the next ten
                            // minutes.
                            if (item.EntryPoint_time <= limit || results.Count < minTrains)
                            {
                                results.Add(item);
                            }
                        }
                    }
                }
            }
            return results;
        }


        internal TimeTableItem[] GetMarkers(string ID)
        {
            List<TimeTableItem> results = new List<TimeTableItem>();
            return results.ToArray();
        }

                internal void MarkPlatformStale(string ID, string track)
                {
                }
                #endregion

        /// <summary>
        /// Checks every due entry. If its track can take a train, the entry becomes a consist;
        /// otherwise its retry and request state is advanced.
        /// </summary>
        public void UpdateForSpawning()
        {
            foreach (TimeTableItem item in table)
            {
                if (item.EntryPoint_time <= simulation.timer.Now)
                {
                    Track spawnTrack = simulation.TrackByDescription(item.EntryPoint);
                    // A null track means the EntryPoint names no known track; this case is handled
                    // in the final else.
                    if (spawnTrack != null)
                    {
                        if (CanSpawn(spawnTrack) && BlockOK(spawnTrack))
                        {
                            RenviRen.Vehicles.Direction direction = RenviRen.Vehicles.Direction.Left;
                            if (spawnTrack.SpawnDirection == Direction.Left)
                                direction = RenviRen.Vehicles.Direction.Left;
                            else
                                direction = RenviRen.Vehicles.Direction.Right;

                            Consist newC = new Consist(simulation, RenviRen.Vehicles.Type.Freight,
                                item.Train_ID, item.TrainLength, item.Speed,
                                 direction, item.IsEngineeringTrain, item.HeadedTowards, item.FAC);
                            newC.PlatformStops.AddRange(item.GetPlatformStops());
                            newC.onStopOrStart += new ConsistStopStartChange(spawning_onStopOrStart);
                            newC.SpawnTrack = spawnTrack;
                            newC.ExitFullName = item.End_NX;
                            // MaxSpeed is in km/h and is divided by 3.6 to give m/s. Example: 80
                            // km/h becomes about 22.2 m/s.
                            newC.CurrentSignalSpeed = spawnTrack.MaxSpeed / 3.6;
                            newC.Physics = simulation.consistList.ConsistPhysics(item.TrainModel);
                            newC.Train_Type = item.Train_Type;
                            newC.SetSpeed();

                            // The block direction is claimed before the consist is added, so a
                            // later entry on the same block sees it already set.
                            SetBlockDirection(spawnTrack);
                            simulation.consistList.Add(newC);
                            // Marking the entry Spawned keeps it from spawning twice; Update
                            // removes it on its next pass.
                            item.Spawned = true;

                            Spawn(newC, simulation.timer.Now);

                            // If the section the new train faces calls in for trains, the
                            // neighbour's dispatcher is called about the arrival.
                            Section ok = newC.SpawnTrack.Section(newC.CurrentDirection);

                            if (ok != null)
                            {
                                if (ok.CallInForTrains != Section.CallForTrains.Never)
                                {
                                    CallDispatcherAboutSpawnedTrain(spawnTrack, newC, item);
                                }
                            }

                            // A train whose delay was announced earlier also gets an arrival
                            // notice once it actually enters.
                            if (item.DelayAnnounced)
                                AnnounceArrivingDelayed(item);

                            // A FAC entry announces itself once. Otherwise, the next entry on the
                            // same entry point is announced once if it is an extra or FAC train.
                            TimeTableItem next = Next(item);
                            if (item.FAC && !item.ExtraAnnounced)
                            {
                                item.ExtraAnnounced = true;
                                AnnounceArrivingFACTrain(item);
                            }
                            else if (next != null && (next.Extra || next.FAC) && !next.ExtraAnnounced)
                            {
                                next.ExtraAnnounced = true;
                                AnnounceArrivingExtraTrain(next, item);
                            }
                        }
                        else
                        {
                            bool PushTrainToNeighbourSession = false;
                            bool LeftDir = false;
                            bool terminate = false;

                            Section targetSection = spawnTrack.NextSection(spawnTrack.SpawnDirection);
                            // Fifteen failed attempts are allowed before an alternative track is
                            // requested.
                            int spawnAttempts = 15;
                            if (!spawnTrack.SpawningDisabled)
                            {
                                if (LeftDir)
                                {
                                    if (spawnTrack.IsWrongLine && !spawnTrack.WrongLineWorkingIsActive)
                                        if (targetSection.IsRouteSetIntoSection || targetSection.IsSectionOccupied)
                                        {
                                            simulation.EndSevere(simulation.Loc.Get(19u, "Oh No!"), simulation.Loc.Get(17u, "OK"), simulation.Loc.Get(69u, "You have sent a train on a collision course via a wrong line track.  "
                                                + "You are FIRED!"));
                                            terminate = true;
                                        }

                                    if (item.SpawnAttempts <= spawnAttempts && item.NextSpawnAttempt < simulation.timer.Now)
                                    {
                                        if (targetSection.IsSectionOccupied)
                                        {
                                            if (item.NextSpawnAttempt < simulation.timer.Now)
                                            {
                                                if (spawnTrack.Occupied)
                                                    item.NextSpawnAttempt = simulation.timer.Now.AddMinutes(simulation.RandomProvider.Next(1, 3));
                                                else
                                                {
                                                    item.NextSpawnAttempt = simulation.timer.Now.AddMinutes(simulation.RandomProvider.Next(8, 10));
                                                    item.CouldNotSpawn = true;
                                                }
                                            }
                                        }
                                        else if (targetSection.IsRouteSetIntoSection)
                                        {
                                            item.NextSpawnAttempt = simulation.timer.Now.AddMinutes(simulation.RandomProvider.Next(8, 10));
                                            item.CouldNotSpawn = true;
                                        }
                                        else if (!item.DirChangeRequested)
                                        {
                                            item.DirChangeRequested = true;
                                            RequestDirectionChange(item, spawnTrack);
                                        }
                                    }
                                    else
                                    {
                                        if (!terminate)
                                            PushTrainToNeighbourSession = true;
                                        else PushTrainToNeighbourSession = false;
                                    }
                                }
                                else
                                {
                                    // Each attempt, spaced 25 to 34 seconds apart, adds one to the
                                    // count. At 15 attempts, with no request open and an
                                    // alternative available, the track is recorded in
                                    // AttemptedTracks and an alternative is requested. Example: 15
                                    // attempts about 30 seconds apart take roughly seven and a
                                    // half minutes.
                                    if (item.NextSpawnAttempt < simulation.timer.Now)
                                    {
                                        item.SpawnAttempts++;
                                        if (item.SpawnAttempts >= spawnAttempts && !item.AltRequested
                                            && simulation.AlternativeExists(simulation.TrackByDescription(item.EntryPoint), item.AttemptedTracks))
                                        {
                                            item.AttemptedTracks.Add(simulation.TrackByDescription(item.EntryPoint));
                                            PushTrainToNeighbourSession = true;
                                            item.CouldNotSpawn = true;
                                        }
                                        else
                                        {
                                            item.NextSpawnAttempt = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(25, 35));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // On a track with spawning disabled, a request is made once the
                                // retry time has passed; until then the entry is only marked
                                // CouldNotSpawn.
                                if (item.NextSpawnAttempt < simulation.timer.Now)
                                    PushTrainToNeighbourSession = true;
                                else
                                    item.CouldNotSpawn = true;
                            }

                            // Only one alternative-track request is open at a time; AltRequested
                            // is cleared again by the result handler.
                            if (PushTrainToNeighbourSession)
                            {
                                if (!item.AltRequested)
                                {
                                    RequestAltTrack(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unknown track name other than ORDER is reported as a warning on every
                        // pass while it is due. Without a console, the entry is flagged Stale and
                        // dropped.
                        if(item.EntryPoint != "ORDER")
                        {
                            if (simulation.Console != null)
                                simulation.Console.Write(item.EntryPoint + " does not exist as a track!", Severity.Warning);
                            else
                                item.Stale = true;
                        }
                    }
                }
            }
        }
    }
}
