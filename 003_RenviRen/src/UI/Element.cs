/*
 * Models one clickable control on the panel as a small state machine: a signal, track, block, call
 * or neighbour lever, or a lamp. Press and Release map the left and right mouse buttons to moves
 * between Up, Neutral and Down. Whenever the value really changes, the State setter raises
 * onElementStateChange with the previous state. Lamp elements also hold a queue of
 * CommConversation objects, and queuing one lights the lamp. TriggerNext or HangUp ends the head
 * conversation, turns the lamp Off and releases the comm system lock. The simulation clock,
 * subscribed when Simulation is set, lights it again later if more conversations are waiting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using RenviRen.Comm;
using RenviRen.Simulation;
using Common;

namespace RenviRen.UI
{
    public class Element
    {
        public enum ElementState
        { Up, Down, Neutral, Off, On }

        public enum ElementType
        { Neighbour, Signal, Track, Block, Lamp, Call }

        /// <summary>
        /// Only the four-argument constructor creates this queue, and only when the type is Lamp.
        /// With the other constructor or any other type it stays null, so the queue methods below
        /// need a lamp built that way.
        /// </summary>
        public Queue<CommConversation> waitingConversations;
        public PictureBox canvas
        {
            get { return picturebox; }
            set { picturebox = value; }
        }
        /// <summary>
        /// Reports zero rather than failing when the element has no queue.
        /// </summary>
        public int NumWaiting
        {
            get
            {
                if (waitingConversations != null)
                    return waitingConversations.Count;
                else
                    return 0;
            }
        }

        public ElementType Type
        {
            get { return type; }
            set { type = value; }
        }

        public ElementState State
        {
            get { return state; }
            set
            {

                // Assigning the same state does nothing, so handlers see only real transitions and
                // also receive the old value.
                if (state != value)
                {
                    ElementState prev = state;
                    state = value;
                    StateChange(new EventArgs(), prev);
                }
            }
        }

        public Sim Simulation
        {
            get { return simulation; }
            // Hooks this element to the simulation clock so timer_onTimeChange can carry out a
            // pending relight. It must be set before TriggerNext or HangUp, which read
            // simulation.timer.
            set
            {
                simulation = value;
                simulation.timer.onTimeChange += new Common.Helpers.TimeChange(timer_onTimeChange);
            }
        }
        /// <summary>
        /// Clock time at which the lamp should be re-evaluated. MaxValue means nothing is pending,
        /// because no clock time can exceed it.
        /// </summary>
        DateTime target = DateTime.MaxValue;

        private void timer_onTimeChange(object sender, Common.Helpers.TimeChangeEventArgs e)
        {
            // Fires on the first tick after the target and then disarms by resetting it to
            // MaxValue. The lamp goes On if conversations still wait, otherwise Off. Only
            // TriggerNext and HangUp arm it.
            if (target < e.Now)
            {
                target = DateTime.MaxValue;
                this.State = ((waitingConversations.Count > 0) ? ElementState.On : ElementState.Off);
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string NameB
        {
            get { return nameB; }
            set { nameB = value; }
        }

        public Point Location
        {
            get { return location; }
            set { location = value; }
        }

        public Element Top
        {
            get { return top; }
            set { top = value; }
        }

        public Element Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public CommConversation Conversation
        {
            get
            {
                // Returns the head of the queue without removing it, or null when there is no
                // queue or it is empty. The cached field is cleared first, so a stale conversation
                // is never returned.
                conversation = null;
                if (waitingConversations != null)
                {
                    if (waitingConversations.Count > 0)
                    {
                        conversation = waitingConversations.Peek();
                    }
                }
                return conversation;
            }
        }
        public CommConversation OutGoing
        {
            get { return outgoing; }
            set { outgoing = value; }
        }

        /// <summary>
        /// The event cannot have subscribers yet, so setting State here notifies nobody, even when
        /// the given state differs from the default Up.
        /// </summary>
        public Element(string name, ElementType type, ElementState state, Point location)
        {
            Name = name;
            State = state;
            Location = location;
            Type = type;
            if (Type == ElementType.Lamp)
                waitingConversations = new Queue<CommConversation>();
        }

        /// <summary>
        /// This constructor leaves waitingConversations null, so an element built this way cannot
        /// queue conversations.
        /// </summary>
        public Element(string name, string nameB, ElementType type, ElementState state, Point location)
        {
            Name = name;
            NameB = nameB;
            State = state;
            Location = location;
            Type = type;
        }

        /// <summary>
        /// Spring-back on button release. A Neighbour or Call held Down by the left button returns
        /// to Neutral, and a Call held Up by the right button does too. Signal, Track and Block
        /// have no release rule, so their positions latch.
        /// </summary>
        internal void Release(MouseButtons mouseButtons)
        {
            if (Type == ElementType.Neighbour)
            {
                if ((mouseButtons == MouseButtons.Left) && (State == ElementState.Down))
                {
                    State = ElementState.Neutral;
                }
            }
            if (Type == ElementType.Call)
            {
                if ((mouseButtons == MouseButtons.Left) && (State == ElementState.Down))
                {
                    State = ElementState.Neutral;
                }
                if ((mouseButtons == MouseButtons.Right) && (State == ElementState.Up))
                {
                    State = ElementState.Neutral;
                }
            }
        }
        /// <summary>
        /// The left button steps toward Down and the right button toward Up, one position per
        /// press. At the end of travel a press does nothing. Example: a Signal in Up needs two left
        /// presses to reach Down.
        /// </summary>
        internal void Press(MouseButtons mouseButtons)
        {
            String SpawnTrackName;
            if ((Type == ElementType.Call))
            {

                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case ElementState.Up:
                            this.State = ElementState.Neutral;
                            break;
                        case ElementState.Neutral:
                            this.State = ElementState.Down;
                            break;
                    }
                }

                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case ElementState.Neutral:
                            this.State = ElementState.Up;
                            break;
                        case ElementState.Down:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }
            }


            // A Neighbour moves only from Up to Neutral on the left button, and Press never puts
            // it in Down.
            if (Type == ElementType.Neighbour)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case ElementState.Up:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }

                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case ElementState.Neutral:
                            // Builds the spawn track key from the element name, so "north" gives
                            // "SPAWN_NORTH_0". The found track is stored before the state changes,
                            // so state-change handlers already see it.
                            SpawnTrackName = "SPAWN_" + name.ToUpper() + "_0";
                            this.simulation.SpawnTrackForCallingOut = this.simulation.TrackByDescription(SpawnTrackName);
                            this.State = ElementState.Up;
                            break;
                        case ElementState.Down:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }
            }

            if (Type == ElementType.Signal)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case ElementState.Up:
                            this.State = ElementState.Neutral;
                            break;
                        case ElementState.Neutral:
                            this.State = ElementState.Down;
                            break;
                    }
                }

                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case ElementState.Neutral:
                            this.State = ElementState.Up;
                            break;
                        case ElementState.Down:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }
            }

            if (Type == ElementType.Track)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case ElementState.Up:
                            this.State = ElementState.Neutral;
                            break;
                        case ElementState.Neutral:
                            this.State = ElementState.Down;
                            break;
                    }
                }

                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case ElementState.Neutral:
                            this.State = ElementState.Up;
                            break;
                        case ElementState.Down:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }

            }
            if (Type == ElementType.Block)
            {
                if (mouseButtons == MouseButtons.Left)
                {
                    switch (this.State)
                    {
                        case ElementState.Up:
                            this.State = ElementState.Neutral;
                            break;
                        case ElementState.Neutral:
                            this.State = ElementState.Down;
                            break;
                    }
                }

                if (mouseButtons == MouseButtons.Right)
                {
                    switch (this.State)
                    {
                        case ElementState.Neutral:
                            this.State = ElementState.Up;
                            break;
                        case ElementState.Down:
                            this.State = ElementState.Neutral;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Changes only an element that is Off and leaves Up, Down and Neutral alone. A null
        /// element is ignored.
        /// </summary>
        private void TurnOn(Element element)
        {
            if (element != null)
            {
                if (element.State == ElementState.Off)
                {
                    element.State = ElementState.On;
                }
            }
        }

        /// <summary>
        /// The mirror of TurnOn: only On becomes Off, and null is ignored.
        /// </summary>
        private void TurnOff(Element element)
        {
            if (element != null)
            {
                if (element.State == ElementState.On)
                {
                    element.State = ElementState.Off;
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can react to or replace the notification. It passes the state held
        /// before the change.
        /// </summary>
        protected virtual void StateChange(EventArgs e, ElementState previous)
        {
            if (onElementStateChange != null)
            {
                onElementStateChange(this, e, previous);
            }
        }
        public delegate void OnElementStateChange(object sender, EventArgs e, ElementState PreviousState);
        public event OnElementStateChange onElementStateChange;
        private Point location;
        private string name;
        private string nameB;
        private ElementState state;
        private ElementType type;
        private Element top;
        private Element bottom;
        private PictureBox picturebox;
        private Sim simulation;
        private int width;
        private CommConversation conversation;
        private CommConversation outgoing;

        /// <summary>
        /// Lights the lamp at once. The setter raises the event only if the lamp was not already
        /// On.
        /// </summary>
        internal void QueueConversation(CommConversation conversation)
        {

            waitingConversations.Enqueue(conversation);
            State = ElementState.On;

        }

        /// <summary>
        /// Queues without touching the lamp state, so no notification is raised.
        /// </summary>
        internal void QueueOutGoingConversation(CommConversation conversation)
        {
            waitingConversations.Enqueue(conversation);
        }

        /// <summary>
        /// Terminates the conversation at the head and darkens the lamp. If more conversations
        /// wait, it sets target 2 to 5 seconds ahead (the upper bound of Random.Next is exclusive),
        /// so timer_onTimeChange later turns the lamp back On. It releases the comm system lock
        /// even when the queue was empty.
        /// </summary>
        internal void TriggerNext()
        {
            if (waitingConversations.Count > 0)
            {
                CommConversation conv = waitingConversations.Dequeue();
                conv.Terminate();
            }
            if (waitingConversations.Count > 0)
            {
                Random random = new Random();
                target = simulation.timer.Now.AddSeconds(random.Next(2, 6));
            }
            State = ElementState.Off;

            CommConversation.commSystem.Unlock();
        }

        /// <summary>
        /// Same steps as TriggerNext: terminate the head, arm the relight if others wait, turn Off
        /// and unlock.
        /// </summary>
        internal void HangUp()
        {
            if (waitingConversations.Count > 0)
            {
                CommConversation conv = waitingConversations.Dequeue();
                conv.Terminate();
            }
            if (waitingConversations.Count > 0)
            {
                Random random = new Random();
                target = simulation.timer.Now.AddSeconds(random.Next(2, 6));
            }
            State = ElementState.Off;
            CommConversation.commSystem.Unlock();
        }

        /// <summary>
        /// Terminates only the head conversation. The lamp state, relight timer and comm lock are
        /// left unchanged.
        /// </summary>
        internal void SoftHangUp()
        {
            if (waitingConversations.Count > 0)
            {
                CommConversation conv = waitingConversations.Dequeue();
                conv.Terminate();
            }
        }


        /// <summary>
        /// Scans a copy of the queue in order and stops at the first conversation whose ID matches.
        /// Returns false when the queue is empty.
        /// </summary>
        internal bool ContainsConsistID(string consistID)
        {
            bool contains = false;
            CommConversation[] convs = new CommConversation[waitingConversations.Count]; ;
            waitingConversations.CopyTo(convs, 0);
            foreach (CommConversation comm in convs)
            {
                if (comm.ID == consistID)
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// Rebuilds the queue in its original order, dropping every conversation with the given ID,
        /// duplicates included. Dropped conversations are not terminated, and the lamp state and
        /// timer are untouched.
        /// </summary>
        internal void RemoveConversation(string consistID)
        {
            Queue<CommConversation> newQueue = new Queue<CommConversation>(); ;
            while (waitingConversations.Count > 0)
            {
                CommConversation comm = waitingConversations.Peek();
                if (comm.ID != consistID)
                {
                    newQueue.Enqueue(waitingConversations.Dequeue());
                }
                else
                    waitingConversations.Dequeue();
            }
            waitingConversations = newQueue;
        }


    }
}
