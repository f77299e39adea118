/*
 * Routes phone-style conversations between named endpoints and drives the ringing sound. Endpoints
 * are stored by ID. Connect hands an incoming conversation to its element's queue, while
 * ConnectOut parks an outgoing one in the Outgoing queue until EndOutGoingConversation drops it.
 * Lit counts waiting calls: raising it makes the next tick of a private timer, paused and resumed
 * with the simulation clock, play the Ring sound and, with repeat on, schedule the next ring. Text
 * for the player passes through Translate, using tokens loaded by LoadBits, and then MacroReplace,
 * before the UI events are raised.
 */
using System;
using System.Collections.Generic;
using RenviRen.UI;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using Common.Helpers;

namespace RenviRen.Comm
{
    public class CommSystem
    {
        public bool ringing;
        public bool ringRepeat;
        /// <summary>
        /// Earliest clock time at which the tick handler may start the Ring sound;
        /// DateTime.MaxValue means no further ring until Lit increases.
        /// </summary>
        DateTime ringTarget;

        public List<Element> elements;

        /// <summary>
        /// Maps endpoint IDs to their objects; the casts in Connect, Lock and CancelCallFromTrain
        /// assume every value is an Element.
        /// </summary>
        Hashtable endpoints;
        /// <summary>
        /// Token name to display text, filled by LoadBits and read by Translate.
        /// </summary>
        Dictionary<string, string> bitTranslations;
        /// <summary>
        /// Element chosen by Lock for the conversation in progress and cleared by Unlock.
        /// </summary>
        public Element unlockedElement;
        Simulation.Sim simulation;
        bool locked;
        /// <summary>
        /// Count of calls waiting to be answered; nonzero means Ringing.
        /// </summary>
        int lit;

        public event ButtonRequested buttonRequested;
        public event ButtonRequestedWithTag buttonRequestedWithTag;
        public event ConversationBitFloated conversationBitFloated;
        public event TerminateConversation conversationTerminated;

        Common.Helpers.SimTimer commSystemTimer;

        /// <summary>
        /// Outgoing conversations in the order ConnectOut queued them; EndOutGoingConversation
        /// removes from the head.
        /// </summary>
        Queue<CommConversation> outgoing;
        public enum Transceivers
        {
            Neighbour,
            Block,
            Track,
            Signal,
            Dispatcher
        } 

        public enum MessageDirection
        {
            Incoming,
            Outgoing
        }

        public Queue<CommConversation> Outgoing
        {
            get { return outgoing; }
            set { outgoing = value; }
        }
        /// <summary>
        /// Negative values are ignored, but Ringing is still recomputed from the stored count. An
        /// increase resets ringTarget to now, so a new call rings on the next tick even after a
        /// non-repeating ring parked the target at MaxValue. For example, going from 1 to 2 rings
        /// again, but going from 2 to 1 does not.
        /// </summary>
        public int Lit
        {
            get { return lit; }
            set 
            {
                if (value >= 0)
                {
                    if (value > lit)
                    {
                        ringTarget = commSystemTimer.Now;
                    }
                    lit = value;
                }
                Ringing = (lit > 0);
            }
        }
        public bool Ringing
        {
            get { return ringing; }
            set 
            { 
                if (ringing != value)
                {
                    ringing = value;
                }
            }
        }

        public Common.Helpers.SimTimer Timer
        {
            get { return simulation.timer; }
        }
        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }
        public CommSystem(Simulation.Sim simulation)
        {
            this.simulation = simulation;
            ringRepeat = (bool)simulation.Prefs.PropertyValues["SoundRepeat"].PropertyValue;
            // A timer separate from the simulation clock; the pause and resume handlers below keep
            // it in step with that clock.
            commSystemTimer = new SimTimer(DateTime.Now, 200, 1.0);
            commSystemTimer.OnTick += new SimTimerTick(commSystemTimer_OnTick);
            commSystemTimer.Start();
            simulation.timer.onPause += new OnPause(timer_onPause);
            simulation.timer.onResume += new OnResume(timer_onResume);
            this.simulation.commSystem = this;
            bitTranslations = new Dictionary<string, string>();
            endpoints = new Hashtable();
            this.Outgoing = new  Queue<CommConversation>();            
        }

        private void timer_onResume(object sender)
        {
            commSystemTimer.Start();
        }
        private void timer_onPause(object sender)
        {
            commSystemTimer.Pause();
        }

        /// <summary>
        /// Plays Ring once the target has passed and no Ring is already playing. With repeat on,
        /// the next ring is due 2.25 sound lengths later, so a 2-second ring comes back 4.5 seconds
        /// after it starts. With repeat off, the target moves to MaxValue and the bell stays quiet
        /// until Lit rises.
        /// </summary>
        private void commSystemTimer_OnTick(object sender, EventArgs e)
        {
            if (Ringing == true)
            {
                if (ringTarget < commSystemTimer.Now)
                {
                    if (!simulation.soundManager.IsPlaying("Ring"))
                    {
                        simulation.soundManager.Play("Ring");
                        if (ringRepeat == true)
                        {
                            ringTarget = commSystemTimer.Now.AddSeconds(simulation.soundManager.LengthOf("Ring") * 2.25);
                        }
                        else
                        {
                            ringTarget = DateTime.MaxValue;
                        }
                    }
                }
            }
        }

        public object this[string key]
        {
            get { return endpoints[key]; }
            set { endpoints[key] = value; }
        }

        /// <summary>
        /// Adds only new IDs, so a repeated ID keeps its first value; the value is taken as an
        /// Element and given this simulation.
        /// </summary>
        public void AddEndPoint(string ID, object value)
        {
            if (!Contains(ID))
            {
                endpoints.Add(ID, value);
                Element e = value as Element;
                e.Simulation = simulation;
            }
        }
        public bool Contains(string ID)
        {
            return endpoints.Contains(ID);
        }

        #region Interface
        /// <summary>
        /// Sets the conversation's endpoint name and hands it to that element's queue; an unknown
        /// name leaves the conversation untouched and undelivered.
        /// </summary>
        internal void Connect(string fromName, CommSystem.Transceivers from, CommConversation conversation)
        {
            if (Contains(fromName))
            {
                Element element = (Element)endpoints[fromName];
                conversation.EndPointName = fromName;
                element.QueueConversation(conversation);
            }
        }
        /// <summary>
        /// Records the target endpoint and queues the conversation for outgoing handling instead of
        /// giving it to the element; unknown names are dropped the same way.
        /// </summary>
        internal void ConnectOut(string toName, CommSystem.Transceivers from, CommConversation conversation)
        {
            if (Contains(toName))
            {
                Element element = (Element)endpoints[toName];
                conversation.EndPointName = toName;                
                this.QueueOutgoing(conversation);
            }
        }
        
        private void QueueOutgoing(CommConversation conversation)
        {
            Outgoing.Enqueue(conversation);
        }

        #endregion

        #region Events

        /// <summary>
        /// Translates the token first and then substitutes the conversation's macros, so macros
        /// apply to the translated text.
        /// </summary>
        public void FloatBit(string sender, string text, CommConversation conversation)
        {
            if (conversationBitFloated != null)
            {
                conversationBitFloated(conversation.Channel, sender, MacroReplace(Translate(text), conversation.macros));
            }
        }
        
        public void EndConversation(CommConversation conversation)
        {
            if (conversationTerminated != null)
            {
                 conversationTerminated(conversation);
            }            
        }

        #endregion

        #region Dictionary

        /// <summary>
        /// Uses the first languageset whose id matches and adds each child's name attribute and
        /// text. No match loads nothing, so every lookup yields the not-found text. A repeated
        /// name, within the set or from an earlier call, makes Dictionary.Add throw.
        /// </summary>
        internal void LoadBits(string Language, XmlDataDocument communicationStrings)
        {
            XmlNodeList languageSetList = communicationStrings.GetElementsByTagName("languageset");
            XmlNode languageSet = null;
            foreach (XmlNode node in languageSetList)
            {
                if (node.Attributes["id"].Value == Language)
                {
                    languageSet = node;
                    break;
                }
            }
            if (languageSet != null)
            {
                foreach (XmlNode node in languageSet.ChildNodes)
                {
                    bitTranslations.Add(node.Attributes["name"].Value, node.InnerText);
                }
            }
        }

        /// <summary>
        /// Unknown tokens come back as visible marker text rather than failing; HELLO becomes "***
        /// Token HELLO not found ***".
        /// </summary>
        internal string Translate(string bit)
        {
            if (bitTranslations.ContainsKey(bit))
            {
                return bitTranslations[bit];
            }
            else
            {
                return ("*** Token " + bit + " not found ***");
            }
        }

        /// <summary>
        /// Each macro key is a regular expression applied to the output of the previous
        /// replacement. Each value is a replacement pattern, so characters such as $ in it are
        /// interpreted by Regex.Replace.
        /// </summary>
        private string MacroReplace(string bit, Dictionary<string,string> macros)
        {
            string result = bit;
            foreach (KeyValuePair<string, string> entry in macros)
            {
                result = Regex.Replace(result, entry.Key, entry.Value);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// An incoming conversation selects its endpoint element, an outgoing one the element it
        /// started from. A name missing from endpoints leaves unlockedElement null while Locked is
        /// still set.
        /// </summary>
        internal void Lock(CommConversation conversation)
        {
            
            if (conversation.CallingOut == false)
            {
                unlockedElement = (Element)endpoints[conversation.EndPointName];
            }
            else
            {
                unlockedElement = (Element)endpoints[conversation.StartPointName];
            }
            Locked = true;
        }
        internal void Unlock()
        {
            unlockedElement = null;
            Locked = false;
        }

        /// <summary>
        /// Returns the first element in the elements list whose Name or NameB equals p, or null.
        /// </summary>
        private Element ElementWithName(string p)
        {
            Element element = null;
            foreach (Element e in elements)
            {
                if ((e.Name == p) || (e.NameB == p))
                {
                    element = e;
                    break;
                }
            }
            return element;
        }

        /// <summary>
        /// Raises the bit event with an empty channel and sender, and passes the text unchanged,
        /// without translation or macros.
        /// </summary>
        internal void FloatMsg(string p, CommConversation commConversation)
        {
            if (conversationBitFloated != null)
            {
                conversationBitFloated("", "", p);
            }
        }

        /// <summary>
        /// Drops the head of the outgoing queue rather than a specific conversation; Count is
        /// checked first so an empty queue does not make Dequeue throw.
        /// </summary>
        internal void EndOutGoingConversation(CommConversation commConversation)
        {
            if (Outgoing.Count > 0)
            {
                Outgoing.Dequeue();
            }
            if (conversationTerminated != null)
            {
                conversationTerminated(commConversation);
            }                
        }

        /// <summary>
        /// replace holds a macro key at index 0 and its value at index 1. The key is removed before
        /// adding, so a repeated key overwrites instead of throwing, and the value also travels as
        /// the button's tag. The macro is stored only when the event has listeners.
        /// </summary>
        internal void RequestMacroButton(string buttonID, string[] replace, int nextState, CommConversation commConversation)
        {
            // Raises buttonRequestedWithTag only when it has listeners.
            if (buttonRequestedWithTag != null)
            {
                if (commConversation.macros.ContainsKey(replace[0]))
                {
                    commConversation.macros.Remove(replace[0]);
                }
                commConversation.macros.Add(replace[0], replace[1]);
                buttonRequestedWithTag(null, MacroReplace(Translate(buttonID), commConversation.macros), nextState, commConversation, replace[1]);
            }

        }
        public void RequestButton(string buttonID, int nextState, CommConversation conversation)
        {
            if (buttonRequested != null)
            {
                buttonRequested(null, MacroReplace(Translate(buttonID), conversation.macros), nextState, conversation);                
            }
        }

        /// <summary>
        /// Stops the bell without touching Lit, so the next change to Lit recomputes Ringing and
        /// may start it again.
        /// </summary>
        internal void silence()
        {
            if (this.ringing)
            {
                ringing = false;
            }
        }

        /// <summary>
        /// Removes the train's call from each endpoint holding one and lowers Lit by that count.
        /// With Lit 3 and two matching endpoints it drops to 1 and ringing continues; from 2 it
        /// reaches 0 and ringing stops.
        /// </summary>
        internal void CancelCallFromTrain(string consistID)
        {
            int localLit = 0;
            foreach (Element e in endpoints.Values)
            {
                if (e.ContainsConsistID(consistID))
                {
                    e.RemoveConversation(consistID);
                    localLit += 1;
                }                         
            }
            Lit -= localLit;
        }
    }
}
