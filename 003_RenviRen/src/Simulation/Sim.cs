/*
 * Runs one signal-box simulation: Load reads the panel resources into switch keys, switches,
 * signals, end, send and announce buttons, tracks, mirrors, sections, platforms and groups, links
 * them by name, and registers each clickable sprite's rectangle in a hit-point table. Mouse events
 * on the canvas go through that table to an element, whose own events come back to handlers here
 * that play sounds and paint sprites into the canvas bitmap. The timer tick blinks lights, runs
 * due delayed delegates, updates timetable, greasing and works, draws random failures and fog, and
 * retires consists. Load's step order matters, because later steps resolve names against lists
 * built by earlier ones. A save holds the timer, tracks, switches and switch keys; a deserialized
 * instance keeps the switches and keys aside until Load has rebuilt the panel and
 * RestoreSavedStates copies their states over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Xml;
using System.Configuration;

using Common.Debug;
using Common.Helpers;
using Common.Parsing;
using Common.Wrappers;

using Compositing;
using RenviRen.Comm;
using RenviRen.Infrastructure;
using RenviRen.Routes;
using RenviRen.TimeTable;
using RenviRen.UI;
using RenviRen.UI.Buttons;
using RenviRen.Vehicles;

namespace RenviRen.Simulation {
    /// <summary>
    /// The deserialization constructor takes its resource managers and parent form from the static
    /// fields, so those must be assigned before a save is read; every other member is rebuilt by
    /// Load.
    /// </summary>
    [Serializable]
    public class Sim : ISerializable {
        #region Handlers

        public delegate void SpawnDelegate(Track track);

        #endregion

        /// <summary>
        /// Scaled by 12 for the shortest catenary failure duration passed to TriggerFailure, 10 ×
        /// 12 = 120; also the margin taken off the screen width when the panel is sized.
        /// </summary>
        private const int MINFAILUREOFFSET = 10;
        /// <summary>
        /// Scaled by 12 for the exclusive upper bound of that duration, 60 × 12 = 720, so durations
        /// run from 120 to 719.
        /// </summary>
        private const int MAXFAILUREOFFSET = 60;
        /// <summary>
        /// Visibility reached at 100 irregularities for the low end of the fog range; the timer
        /// tick also uses it as the failure-roll cut-off, so rolls 0 to 24 pick a full power loss.
        /// </summary>
        private const int POORVISIBILITYMIN = 25;
        /// <summary>
        /// Visibility at 0 irregularities, where both ends of the fog range start; CreatePanel also
        /// uses it as the panel height limit.
        /// </summary>
        private const int POORVISIBILITYMAX = 2000;
        /// <summary>
        /// Visibility reached at 100 irregularities for the high end of the fog range.
        /// </summary>
        private const int POORVISIBILITYMAXAT100 = 400;

        /// <summary>
        /// Name of the embedded byte-array timetable in the panel resources, written to a temporary
        /// file when no custom timetable is used.
        /// </summary>
        private const string RESOURCETIMETABLE = "demotimetable_almost_final";

        /// <summary>
        /// Send button pressed by the last mouse down; CheckSendButton releases it on mouse up or
        /// when the pointer leaves the canvas, so a held button is not left pressed.
        /// </summary>
        private SendButton isDown = null;
        /// <summary>
        /// Switch clicked last while designing; a second click on the same switch is needed before
        /// its commanded state flips.
        /// </summary>
        private Switch clickedSwitch = null;


        private bool dodraw = false;
        private bool keyValidated = false;

        #region Danger
        /// <summary>
        /// Danger tool modes. F5 to F8 clear all four before setting one, and each property setter
        /// swaps the cursor to match. Clicks test them to apply a label or hook instead of
        /// operating the element.
        /// </summary>
        private bool placingDangerHook = false;
        private bool removingDangerHook = false;
        private bool placingDangerLabel = false;
        private bool removingDangerLabel = false;
        #endregion
        /// <summary>
        /// Created on first read of RandomProvider; the failure, weather and staff-name draws here
        /// all use that one generator.
        /// </summary>
        private Random randomProvider = null;

        #region Variables and properties
        /// <summary>
        /// Filled by LoadStaffNames with keys 0 upward in document order, so RandomName can index
        /// it with a random integer.
        /// </summary>
        public Dictionary<int, StaffName> staffNames;
        /// <summary>
        /// Read by the deserialization constructor, which receives only serialization info, so
        /// these statics must be assigned before a save is deserialized.
        /// </summary>
        public static ResourceManager rmSystem_static;                // the resource manager for all system-related resources
        public static ResourceManager rmPanel_static;                 // the resource manager for all panel resources
        public static Form parent_static;
        private Dictionary<Signal, string> heavySignalData;           // used to store the heavy-freight trigger data temporarily for processing later
        private Dictionary<Signal, string[]> permissiveTrackData;     // used to store the permissive trigger data temporarily for later processing
        private bool DebugLoading = false;
        public bool hasDesigned = false;           // a simulation has designed if post initialization a switch has been set normal or reverse
        /// <summary>
        /// While true, the draw methods paint into the canvas bitmap without invalidating it,
        /// letting a handler batch several draws and invalidate once at the end.
        /// </summary>
        private bool lockedPanel = false;
        public bool Selecting = false;

        public SpawnDelegate spawnDelegate = null;
        /// <summary>
        /// Temporary files written during loading, for the timetable and the sounds; Unload deletes
        /// each path.
        /// </summary>
        public List<string> toDelete;
        public PanelForm panel = null;                                      // the panel form that has taken care of the display
        public CommunicationsForm commForm = null;                          // the simtalk form that takes care of communication
        public CatenarySystem catenarySystem = null;                        // the catenary system helper thing
        public CommSystem commSystem = null;                                // the comms system with ringing phones and what not...
        public Salary salary = null;                                        // the salary and grading system

        private string thisBox;
        /// <summary>
        /// Only returned by TimeToRouteRevoke while RevokationCount is non-zero.
        /// </summary>
        private DateTime timeToRouteRevoke;
        private int revokationCount = 0;
        private Track spawnTrackForCallingOut;

        #region Condition Groups
        public List<VisibilityGroup> visibilityGroups;                      // condition groups
        public List<CatenaryGroup> catenaryGroups;                          // the catenary groups
        public List<CatenarySuperGroup> catenarySuperGroups;                // the catenary super groups
        #endregion
        private ApplicationSettingsBase prefs = null;                       // the user-preferences object
        public ResourceManager rmPanel = null;
        public ResourceManager rmSystem = null;


        #region Panel resource trees
        /// <summary>
        /// Sprite lookup trees loaded by CreateTrees: GetString maps a key array such as {
        /// "Switch", type, state, lock } to the resource name of the matching bitmap in rmSystem.
        /// </summary>
        public XMLTree switchTree = null;
        public XMLTree startButtonTree = null;
        public XMLTree endButtonTree = null;
        public XMLTree switchKeyTree = null;
        public XMLTree trackTree = null;
        public XMLTree announceTree = null;
        public XMLTree sendButtonTree = null;
        public XMLTree switchKeyLightTree = null;
        public XMLTree soundTree = null;
        public XMLTree sectionLightTree = null;
        public XMLTree dangerLabelTree = null;
        #endregion
        public SoundManager soundManager = null;                            // manages sounds, it seems

        #region Panel elements lists
        /// <summary>
        /// Element lists created by the Create methods during Load; handlers and lookups assume
        /// Load has run.
        /// </summary>
        public List<SwitchKey> switchKeys;                                  // the switchkeys
        public List<Switch> switches;                                       // the switches
        public List<Signal> signals;                                        // the signals
        public List<EndButton> endbuttons = null;                           // the end buttons
        private List<SendButton> sendbuttons = null;                        // the send buttons

        public List<Track> tracks;                                          // the tracks
        public List<Section> sections = null;                               // the automatic block sections

        public List<AnnounceButton> announcebuttons = null;                 // the announce buttons
        /// <summary>
        /// Tracks keyed by Description, filled in CreateTracks; TrackByDescription reads it.
        /// </summary>
        public Hashtable trackHashed;                                       // trackname-hashed tracks
        public List<Platform> platforms = null;                             // represents the platform system



        public RouteList routeList = null;                                  // the route list that takes care of the routes
        public FlankList flankList = null;                                  // the flanking protection list
        public ConsistList consistList = null;                              // the consist list

        /// <summary>
        /// Signals that have been pressed or turned and are waiting for an end button;
        /// endbutton_onPress looks for a route only while this is non-empty.
        /// </summary>
        public List<Signal> activeSignals = null;                           // keeps track of active signals
        /// <summary>
        /// Created empty by LoadRoutes.
        /// </summary>
        public List<Route> activeRoutes = null;                             // keeps track of active routes

        /// <summary>
        /// Entries polled each timer tick and removed once called; a click on their switch moves a
        /// CallTime to now.
        /// </summary>
        public List<DelayedDelegate> delayedDelegates = null;               // delayed switch complements

        #endregion
        public Schedule schedule = null;                                    // the timetable
        /// <summary>
        /// Maps screen rectangles to panel elements; each Create method adds one rectangle per
        /// clickable element, and the mouse handlers look objects up by point.
        /// </summary>
        private HitPointHT hitpoints = null;                                // hit point hash table

        #region Debugging members and properties
        private DebugConsole console = null;
        #endregion
        #region Misc. private members

        /// <summary>
        /// Stays false until InitSounds has registered the sound files, so handlers fired earlier
        /// in Load play nothing.
        /// </summary>
        private bool sounds = false;                                        // register whether or not the sounds were loaded...
        private Form parent;                                                // the parent form

        /// <summary>
        /// Set by the Console property whenever a debug console is attached; gates log output and
        /// raises the Plus speed limit.
        /// </summary>
        private bool debug = false;                                         // determines whether or not verbose console output is switched on
        /// <summary>
        /// Key flags written by the key properties below; SHIFT and CTRL select the signal
        /// operation on a click.
        /// </summary>
        private bool shift = false;
        private bool alt = false;
        private bool ctrl = false;
        private bool f1 = false;
        private bool f2 = false;
        private bool f3 = false;
        private bool f4 = false;
        private bool f5 = false;
        private bool f6 = false;
        private bool f7 = false;
        private bool f8 = false;
        private bool f9 = false;
        private bool f10 = false;
        private bool f11 = false;
        private bool f12 = false;
        private bool escape = false;
        private bool space = false;
        private bool plus = false;
        private bool minus = false;
        private bool p = false;
        /// <summary>
        /// Last text sent through onHoverText; it carries a mouse location suffix.
        /// </summary>
        private string hoverText = "";
        /// <summary>
        /// Simulation clock; its ticks drive timer_OnTick, and its Now is the time every schedule
        /// in this class is compared with.
        /// </summary>
        public SimTimer timer;

        /// <summary>
        /// MaxValue means no failure is pending; the tick then calls ScheduleFailure.
        /// </summary>
        private DateTime NextFailureTime = DateTime.MaxValue;
        /// <summary>
        /// Next blink time; MinValue means Start has not yet set blinking up.
        /// </summary>
        private DateTime blinkTarget = DateTime.MinValue;

        /// <summary>
        /// Next fog update; MinValue makes the first tick update at once.
        /// </summary>
        private DateTime weatherUpdate = DateTime.MinValue;
        /// <summary>
        /// Blink phase, toggled every 800 ms of timer time.
        /// </summary>
        private bool flop = false;

        // design and flanking
        public bool designing = false;
        /// <summary>
        /// designing makes switch clicks select and flip switches directly, flanking makes each
        /// click flip the commanded state; both also hold the switch-key disparity light off.
        /// </summary>
        public bool flanking = false;

        #endregion
        #region Events
        #region Events definitions
        public event OnSimTimeChange onSimTimeChange;
        public event OnHoverText onHoverText;
        public event OnDesignClick onDesignClick;
        public event OnDesignMove onDesignMove;
        public event OnDesignHover onDesignHover;
        public event OnFlankClick onFlankClick;
        public event OnViewDebug onViewDebug;
        public event OnDespawn OnDeSpawn;
        /// <summary>
        /// Raises onHoverText only when something has subscribed.
        /// </summary>
        protected virtual void OnHoverTxt(SimObjectHoverArgs e) {
            if (onHoverText != null)
                onHoverText(this, e);
        }
        #endregion

        #region Mouse Handling

        #region Mouse panel event handler
        /// <summary>
        /// Updates the cursor and the hover text as the mouse moves; hit testing goes through the
        /// hit-point table filled during Load.
        /// </summary>
        private void canvas_MouseMove(object sender, MouseEventArgs e) {
            if (hitpoints.IsHitPoint(e.Location)) {
                // The danger modes own the cursor through their property setters, so it is changed
                // here only when none is active.
                if (!PlacingDangerLabel && !RemovingDangerLabel && !RemovingDangerHook && !PlacingDangerHook) {
                    panel.Cursor = Cursors.Hand;
                }
                // The description depends on the element type; sections, send and announce buttons
                // leave it empty.
                object o = hitpoints.ObjectAt(e.Location);
                string hoverOverThis = "";
                if (o is Signal) { hoverOverThis = "Signal " + ((Signal)o).Description + " [Nr: " + ((Signal)o).Number + "]"; }
                if (o is Track) {
                    Track t = (Track)o;
                    hoverOverThis = "Track " + t.FriendlyName;
                }
                if (o is Switch) { hoverOverThis = "Switch " + ((Switch)o).Description; }
                if (o is SwitchKey) { hoverOverThis = "SwitchKey " + ((SwitchKey)o).Description; }
                if (o is EndButton) { hoverOverThis = "Endbutton " + ((EndButton)o).FriendlyName; }

                if (hoverOverThis != hoverText) {

                    // The location is appended as Point formats it, for example "Switch W3
                    // {X=120,Y=45}".
                    hoverText = hoverOverThis + " " + e.Location.ToString();
                    OnHoverTxt(new SimObjectHoverArgs(hoverText));
                }

            } else {
                if (!PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook) {
                    panel.Cursor = Cursors.Default;
                }
                // Off any element only the location is reported, and only while some text was
                // showing; hoverText then holds that location, so later moves keep reporting.
                if (hoverText != "") {
                    hoverText = e.Location.ToString();
                    OnHoverTxt(new SimObjectHoverArgs(hoverText));
                }
            }
        }
        /// <summary>
        /// Dispatches a click to the element under the pointer. Clicks are ignored while the timer
        /// is paused, and the checks below are separate ifs, one per element type.
        /// </summary>
        private void canvas_MouseDown(object sender, MouseEventArgs e) {
            if (hitpoints.IsHitPoint(e.Location) && timer.Paused == false) {
                object o = hitpoints.ObjectAt(e.Location);
                #region SwitchKey - mouse down
                if (o is SwitchKey) {
                    SwitchKey sk = (SwitchKey)o;
                    if (!PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook) {
                        // Normal and Reverse return to Neutral on either button; from Neutral the
                        // left button gives Normal and the right gives Reverse. Example: a right
                        // click on a Neutral key sets Reverse, and the next click of any button
                        // brings it back to Neutral.
                        switch (sk.State) {
                            case SwitchKeyState.Normal:
                                sk.State = SwitchKeyState.Neutral;
                                break;
                            case SwitchKeyState.Reverse:
                                sk.State = SwitchKeyState.Neutral;
                                break;
                            case SwitchKeyState.Neutral:
                                if (e.Button == MouseButtons.Right) {
                                    sk.State = SwitchKeyState.Reverse;
                                }
                                if (e.Button == MouseButtons.Left) {
                                    sk.State = SwitchKeyState.Normal;
                                }
                                break;
                        }
                    }
                    // In a label mode the key's Danger flag is set or cleared instead, and the
                    // mode ends after this one click. The hook modes block the key change but do
                    // nothing else to a key.
                    if (PlacingDangerLabel) {
                        sk.Danger = true;
                        PlacingDangerLabel = false;
                    }
                    if (RemovingDangerLabel) {
                        sk.Danger = false;
                        RemovingDangerLabel = false;
                    }
                }
                #endregion
                #region Signal - mouse_down
                if (o is Signal) {
                    Signal s = (Signal)o;
                    // Only the label modes block signal operation; the hook modes do not.
                    if (!PlacingDangerLabel && !RemovingDangerLabel) {
                        // Modifier and button choose the action: Shift+left turns up, Ctrl+left
                        // turns down a signal turned normal, plain left presses, Ctrl+right
                        // returns a turned-down signal to normal, Shift+right returns a turned-up
                        // one, and plain right pulls a signal turned normal.
                        if (SHIFT && !CTRL && e.Button == MouseButtons.Left) {
                            s.TurnUp();
                        }
                        if (!SHIFT && CTRL && e.Button == MouseButtons.Left && s.TurnedNormal) {
                            s.TurnDown();
                        }
                        if (!SHIFT && !CTRL && e.Button == MouseButtons.Left) {
                            s.Press();
                        }
                        if (!SHIFT && CTRL && e.Button == MouseButtons.Right && s.TurnedDown) {
                            s.TurnNormal();
                        }
                        if (SHIFT && !CTRL && e.Button == MouseButtons.Right && s.TurnedUp) {
                            s.TurnNormal();
                        }
                        if (!SHIFT && !CTRL && e.Button == MouseButtons.Right && s.TurnedNormal) {
                            s.Pull();
                        }
                    }
                    // Warning is called only when the label state will change, with no label while
                    // placing or a label while removing; the mode ends either way.
                    if (PlacingDangerLabel) {
                        if (s.label == null) {
                            s.Warning();
                            PlacingDangerLabel = false;
                        } else {
                            PlacingDangerLabel = false;
                        }
                    }
                    if (RemovingDangerLabel) {
                        if (s.label != null) {
                            s.Warning();
                            RemovingDangerLabel = false;
                        } else {
                            RemovingDangerLabel = false;
                        }
                    }
                }
                #endregion
                #region EndButton - mouse down
                if (o is EndButton) {
                    ProcessEndButtonClick(e.Button, o as EndButton);
                }
                #endregion
                #region SendButton - mouse down
                // Remembered in isDown so that mouse up or leaving the canvas releases it.
                if (o is SendButton) {
                    SendButton sb = (SendButton)o;
                    sb.Press();
                    isDown = sb;
                }
                #endregion
                #region AutomaticBlockSection - mouse down
                // Sections and announce buttons ignore clicks while a label mode is active.
                if (o is Section && !PlacingDangerLabel && !RemovingDangerLabel) {
                    (o as Section).AttemptFlip();
                }

                if (o is AnnounceButton && !PlacingDangerLabel && !RemovingDangerLabel) {
                    (o as AnnounceButton).Press();
                }
                #endregion
                #region Switch - mouse down
                if (o is Switch) {
                    // Designing: the first click selects the switch; a click on the already
                    // selected switch flips its commanded state and that of its coupled partner
                    // with sound suppressed. The return skips all remaining click handling.
                    if (designing) {
                        Switch s = (Switch)o;
                        if (s == clickedSwitch) {
                            s.SuppressSound = true;
                            if (s.CommandedState == Switch.State.Normal) {
                                s.CommandedState = Switch.State.Reverse;
                                if (s.CoupledWith != null) {
                                    s.CoupledWith.SuppressSound = true;
                                    s.CoupledWith.CommandedState = Switch.State.Reverse;
                                    s.CoupledWith.SuppressSound = false;
                                }
                            } else {
                                s.CommandedState = Switch.State.Normal;
                                if (s.CoupledWith != null) {
                                    s.CoupledWith.SuppressSound = true;
                                    s.CoupledWith.CommandedState = Switch.State.Normal;
                                    s.CoupledWith.SuppressSound = false;
                                }
                            }
                            s.SuppressSound = false;
                        }
                        clickedSwitch = s;
                        return;
                    } else {
                        // Flanking: every click flips the commanded state at once, carrying the
                        // coupled switch along, with sound.
                        if (o is Switch && flanking) {  // flanking protection
                            Switch s = (Switch)o;
                            if (s.CommandedState == Switch.State.Normal) {
                                s.CommandedState = Switch.State.Reverse;
                                if (s.CoupledWith != null) {
                                    s.CoupledWith.CommandedState = Switch.State.Reverse;
                                }
                            } else {
                                s.CommandedState = Switch.State.Normal;
                                if (s.CoupledWith != null) {
                                    s.CoupledWith.CommandedState = Switch.State.Normal;
                                }
                            }
                        } else {    // not flanking
                            // Otherwise a click hurries any pending delayed delegate for this
                            // switch or its coupled partner by moving its CallTime to now, so the
                            // next tick's time check calls it.
                            foreach (DelayedDelegate d in delayedDelegates) {
                                Switch sw = o as Switch;    // the clicked switch

                                if (d.obj == sw) {
                                    d.CallTime = timer.Now;
                                } else {
                                    if (sw.CoupledWith != null && d.obj == sw.CoupledWith) {
                                        d.CallTime = timer.Now;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

            }
        }
        /// <summary>
        /// A left click without any danger mode presses the end button unless it carries a danger
        /// label. Any other click only serves the danger modes: each mode applies when the label or
        /// hook state allows it and is cleared either way, so a right click with no mode does
        /// nothing.
        /// </summary>
        private void ProcessEndButtonClick(MouseButtons mouseButtons, EndButton endbutton) {
            if (mouseButtons == MouseButtons.Left && !PlacingDangerLabel && !RemovingDangerLabel && !PlacingDangerHook && !RemovingDangerHook) {
                if (!endbutton.HasDangerLabel()) {
                    endbutton.Press();
                }
            } else {
                if (PlacingDangerLabel && !endbutton.HasDangerLabel()) {
                    endbutton.AddDangerLabel();
                    PlacingDangerLabel = false;
                } else if (PlacingDangerLabel) { PlacingDangerLabel = false; };

                if (RemovingDangerLabel && endbutton.HasDangerLabel()) {
                    endbutton.RemoveDangerLabel();
                    RemovingDangerLabel = false;
                } else if (RemovingDangerLabel) { RemovingDangerLabel = false; }

                if (PlacingDangerHook && !endbutton.HasDangerHook()) {
                    endbutton.AddDangerHook();
                    PlacingDangerHook = false;
                } else if (PlacingDangerHook) { PlacingDangerHook = false; }

                if (RemovingDangerHook && endbutton.HasDangerHook()) {
                    endbutton.RemoveDangerHook();
                    RemovingDangerHook = false;
                } else if (RemovingDangerHook) { RemovingDangerHook = false; }
            }
        }

        /// <summary>
        /// Leaving the canvas releases a held send button and restores the panel title.
        /// </summary>
        private void canvas_MouseLeave(object sender, EventArgs e) {
            CheckSendButton();
            panel.Text = Loc.Get(44, "Panel");
        }
        /// <summary>
        /// Skipped while paused, when mouse down pressed nothing either.
        /// </summary>
        private void canvas_MouseUp(object sender, MouseEventArgs e) {
            if (timer.Paused) { return; }
            CheckSendButton();
        }

        #endregion

        #region Panel control event handlers
        /// <summary>
        /// Plays the key's sound and repaints its sprite whenever a switch key changes state.
        /// </summary>
        private void sk_onChange(object sender, EventArgs e) {
            SwitchKey sk = sender as SwitchKey;

            if (sounds && !sk.SuppressSound) {
                // The played name is "SwitchKey" plus StateInNeutralTerms, which has to match one
                // of the two names InitSounds registers: SwitchKeyNeutral and SwitchKeyNonNeutral.
                soundManager.Play("SwitchKey" + sk.StateInNeutralTerms);
            }

            {
                object[] o ={"SwitchKey",sk.State.ToString(),sk.Danger ? "Danger" : "NoDanger" };
                FastDraw(o, sk.Location, switchKeyTree);
            }
        }
        private void announcebutton_onStateChange(object sender, EventArgs e) {
            AnnounceButton ab = sender as AnnounceButton;
            // The Lit and Announce states share the Active sprite; every other state shows Normal.
            object[] o ={"AnnounceButton",ab.State.ToString() == "Lit" || ab.State.ToString() == "Announce" ? "Active" : "Normal"};
            Draw(o, ab.Location, announceTree);
            // Lit and Normal stop the looping announce sound.
            if (ab.State == AnnounceButton.AnnounceButtonState.Lit || ab.State == AnnounceButton.AnnounceButtonState.Normal) {
                if (sounds) {
                    soundManager.Kill("AnnounceButton");
                }
            }
            if (ab.State == AnnounceButton.AnnounceButtonState.Announce) {
                if (sounds) {
                    // The pan value maps the button's X across the canvas image width onto -10000
                    // to 10000 in integer arithmetic: with a 1600-pixel image, X = 400 gives
                    // 8000000 / 1600 - 10000 = -5000.
                    soundManager.PlayLoop("AnnounceButton", (20000 * ab.Location.X) / ((System.Windows.Forms.PictureBox)panel.canvas).Image.Width - 10000);
                }
            }
        }

        #region switch events
        private void switch_commandedStateChange(object sender, SwitchStateChangeArgs e) {
        }
        /// <summary>
        /// Plays the throw sound unless the switch suppresses it, then paints the switch sprite
        /// from its type, position and lock.
        /// </summary>
        private void switch_stateChange(object sender, SwitchStateChangeArgs e) {
            Switch sw = sender as Switch;

            if (sounds && !sw.SuppressSound) {
                soundManager.Play("switch");
            }

            {
                object[] o ={"Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString};
                FastDraw(o, sw.Location, switchTree);
            }
        }
        private void switch_stateChangeRealLife(object sender, SwitchStateChangeArgs e) {
        }

        /// <summary>
        /// Repaints the switch when its lock changes, using the same sprite key as a state change.
        /// </summary>
        private void sw_lockchange(object sender, EventArgs e) {
            Switch sw = sender as Switch;
            {
                object[] o ={"Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString};
                Draw(o, sw.Location, switchTree);
            }
        }
        #endregion
        #region end button events
        private void endbutton_onPressPrevent(object sender, EventArgs e) {
        }
        /// <summary>
        /// Searches for a route only while some signal is active. A found route that is not yet
        /// active is marked active and, when its start signal shows one of the three activated
        /// aspects, set through the interlocking; an already active route is left untouched.
        /// </summary>
        private void endbutton_onPress(object sender, EventArgs e) {
            EndButton endbutton = sender as EndButton;

            if (sounds) {
                soundManager.Play("EndButtonPressed");
            }
            if (activeSignals.Count > 0) {
                Route r = Interlocking.FindRoute(this, endbutton);
                if (r != null)
                    if (r.Active == false) {
                        r.Active = true;
                        switch (r.StartSignal.SignalAspect) {
                            case Signal.VisualAspect.Activated:
                                Interlocking.SetRoute(this, r);
                                break;
                            case Signal.VisualAspect.TurnedDownActivated:
                                Interlocking.SetRoute(this, r);
                                break;
                            case Signal.VisualAspect.TurnedUpActivated:
                                Interlocking.SetRoute(this, r);
                                break;
                        }
                    }
            }


        }
        /// <summary>
        /// Redraws an end button after a danger label or hook change. Both areas are first erased
        /// to background using the sizes of their sprites, then whichever marks remain are drawn
        /// and the button goes on top. The panel is locked so these up to five draws invalidate the
        /// canvas once at the end.
        /// </summary>
        private void endbutton_onWarningChange(object sender, EventArgs e) {
            EndButton endbutton = sender as EndButton;
            lockedPanel = true;

            object[] b_o ={"EndButton", new Int((int)endbutton.direction), endbutton.ButtonType.ToString() };
            object[] lab_o = { "EndButton", endbutton.LabelOrientation.ToString() };
            object[] hook_o ={ "EndButtonHook", "Down"};

            // Sprites fetched only for their size are disposed right after.
            Bitmap _bmp = rmSystem.GetObject(dangerLabelTree.GetString(lab_o)) as Bitmap;
            Erase(new Rectangle(endbutton.LabelLocation(dangerLabelTree), _bmp.Size));
            _bmp.Dispose();

            _bmp = rmSystem.GetObject(dangerLabelTree.GetString(hook_o)) as Bitmap;
            Erase(new Rectangle(endbutton.HookLocation(dangerLabelTree), _bmp.Size));
            _bmp.Dispose();

            if (endbutton.HasDangerLabel()) {
                Draw(lab_o, endbutton.LabelLocation(dangerLabelTree), dangerLabelTree);
            }
            if (endbutton.HasDangerHook()) {
                Draw(hook_o, endbutton.HookLocation(dangerLabelTree), dangerLabelTree);
            }

            Draw(b_o, endbutton.Location, endButtonTree);

            lockedPanel = false;
            panel.canvas.Invalidate();
        }

        #endregion
        #region send button events
        private void sendbutton_OnUp(object sender, EventArgs e) {
            SendButtonStateChange(sender as SendButton);
        }
        /// <summary>
        /// Every linked switch key gets SendButtonPress before the button redraws.
        /// </summary>
        private void sendbutton_OnDown(object sender, EventArgs e) {
            SendButton sb = sender as SendButton;
            foreach (SwitchKey sk in sb.switchKeys) {
                sk.SendButtonPress();
            }
            SendButtonStateChange(sender as SendButton);
        }

        private void SendButtonStateChange(SendButton sb) {
            object[] o ={"SendButton", sb.state.ToString() };
            Draw(o, sb.Location, sendButtonTree);
        }
        /// <summary>
        /// Releases the send button held since mouse down, if any, and forgets it so a second
        /// release cannot happen.
        /// </summary>
        private void CheckSendButton() {
            if (isDown != null) {
                isDown.Release();
                isDown = null;
            }
        }
        #endregion
        #region signal events
        /// <summary>
        /// Pressing, or turning a signal up or down, makes it active, so a following end button
        /// click can find a route from it.
        /// </summary>
        private void signal_OnPress(object sender, EventArgs e) {
            Signal s = sender as Signal;

            if (sounds) {
                soundManager.Play("SignalPress");
            }
            DrawSignal(s);
            AddToActiveSignals(s);
        }
        /// <summary>
        /// Pulling deactivates the signal and revokes and detaches any route it had set.
        /// </summary>
        private void signal_OnPull(object sender, EventArgs e) {
            Signal s = sender as Signal;

            if (sounds) {
                soundManager.Play("SignalPull");
            }
            DrawSignal(s);
            RemoveFromActiveSignals(s);
            if (s.AttachedRoute != null) {
                Interlocking.RevokeRoute(this, s.AttachedRoute);
                s.DetachRoute();
            }
        }
        private void signal_OnTurnUp(object sender, EventArgs e) {
            Signal s = sender as Signal;
            if (sounds) {
                soundManager.Play("SignalTurnedUp");
            }
            DrawSignal(s);
            AddToActiveSignals(s);
        }
        private void signal_OnTurnDown(object sender, EventArgs e) {
            Signal s = sender as Signal;

            if (sounds) {
                soundManager.Play("SignalTurnedDown");
            }
            DrawSignal(s);
            AddToActiveSignals(s);
        }
        /// <summary>
        /// Returning to normal from a turned position also revokes and detaches the attached route.
        /// </summary>
        private void signal_OnTurnNormal(object sender, EventArgs e) {
            Signal s = sender as Signal;

            if (sounds) {
                soundManager.Play("SignalTurnedMiddle");
            }
            DrawSignal(s);
            RemoveFromActiveSignals(s);
            if (s.AttachedRoute != null) {
                Interlocking.RevokeRoute(this, s.AttachedRoute);
                s.DetachRoute();
            }
        }
        /// <summary>
        /// The proceed aspects only leave the active list; the route stays attached.
        /// </summary>
        private void signal_OnTurnUpProceed(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
            RemoveFromActiveSignals(sender as Signal);
        }
        private void signal_OnTurnDownProceed(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
            RemoveFromActiveSignals(sender as Signal);
        }
        private void signal_OnProceed(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
            RemoveFromActiveSignals(sender as Signal);
        }
        /// <summary>
        /// The normal and activated aspects only repaint.
        /// </summary>
        private void signal_OnTurnUpNormal(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
        }
        private void signal_OnTurnDownNormal(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
        }
        private void signal_OnNormal(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
        }
        private void signal_OnActivated(object sender, EventArgs e) {
            DrawSignal(sender as Signal);
        }

        /// <summary>
        /// A removed label leaves pixels that DrawSignal does not cover, since it paints the label
        /// area only when a label exists, so that area is erased here first.
        /// </summary>
        private void signal_onWarningChange(object sender, EventArgs e) {
            lockedPanel = true;
            Signal s = sender as Signal;
            if (!(sender as Signal).HasDangerLabel()) {
                object[] b_o = { "Signal", s.labelOrientation.ToString() };
                using (Bitmap _bmp = rmSystem.GetObject(dangerLabelTree.GetString(b_o)) as Bitmap) {
                    Erase(new Rectangle((sender as Signal).LabelLocation(dangerLabelTree), _bmp.Size));
                }
            }
            DrawSignal(sender as Signal);
            lockedPanel = false;
            panel.canvas.Invalidate();
        }
        #endregion
        #region track events

        /// <summary>
        /// Occupied or cleared tracks repaint at their own location and at each mirror, in the
        /// state given by PanelState.
        /// </summary>
        private void track_OnDeoccupy(object sender, EventArgs e) {
            Track tr = sender as Track;
            object[] o = { "Track", tr.PanelState.ToString() };
            DrawWithErase(o, tr.Location, trackTree);
            foreach (Track.Mirror mir in tr.Mirrors) {
                DrawWithErase(o, mir.location, trackTree);
            }
        }
        private void track_OnOccupy(object sender, EventArgs e) {
            Track tr = sender as Track;
            object[] o = { "Track", tr.PanelState.ToString() };
            DrawWithErase(o, tr.Location, trackTree);
            foreach (Track.Mirror mir in tr.Mirrors) {
                DrawWithErase(o, mir.location, trackTree);
            }
        }
        #endregion

        /// <summary>
        /// Asymmetric sections show their left light state at the left light. Symmetrical ones show
        /// an On left light as Red at the right light location, and anything else as Off.
        /// </summary>
        private void section_onSectionDirectionLeftChange(object sender, EventArgs e) {
            Section s = sender as Section;
            if (s.SymmetryType != Section.Symmetry.Symmetrical) {
                object[] o_l = { "SectionLight", s.LeftLight.ToString() };
                DrawWithErase(o_l, s.LeftLightLocation, sectionLightTree);
            } else {
                object[] o_r = { "SectionLight", s.LeftLight == Section.SectionLightState.On ? "Red" : "Off" };
                DrawWithErase(o_r, s.RightLightLocation, sectionLightTree);
            }
        }
        /// <summary>
        /// Same mapping as the left-side handler with the sides swapped.
        /// </summary>
        private void section_onSectionDirectionRightChange(object sender, EventArgs e) {
            Section s = sender as Section;
            if (s.SymmetryType != Section.Symmetry.Symmetrical) {
                object[] o_r = { "SectionLight", s.RightLight.ToString() };
                DrawWithErase(o_r, s.RightLightLocation, sectionLightTree);
            } else {
                object[] o_l = { "SectionLight", s.RightLight == Section.SectionLightState.On ? "Red" : "Off" };
                DrawWithErase(o_l, s.LeftLightLocation, sectionLightTree);
            }
        }
        /// <summary>
        /// Section occupancy is shown on its track light with the plain track sprites.
        /// </summary>
        private void section_onSectionDeoccupy(object sender, EventArgs e) {
            Section s = sender as Section;

            object[] o = { "Track", Track.State.Default.ToString() };
            DrawWithErase(o, s.TrackLightLocation, trackTree);
        }
        private void section_onSectionOccupy(object sender, EventArgs e) {
            Section s = sender as Section;

            object[] o = { "Track", Track.State.Occupied.ToString() };
            DrawWithErase(o, s.TrackLightLocation, trackTree);
        }
        /// <summary>
        /// Repaints the master button from its visual direction and lock string.
        /// </summary>
        private void section_onMasterButtonChange(object sender, EventArgs e) {
            Section s = sender as Section;
            object[] o ={"SectionLight",s.VisualDirection.ToString(),s.LockedString};
            DrawWithErase(o, s.ButtonLocation, sectionLightTree);
        }

        private void section_onMasterSound(object sender, EventArgs e) {
            if (sounds) {
                soundManager.Play("masterButton");
            }
        }

        #endregion
        #region Simulation Events
        protected virtual void OnSimTimeChange(TimeChangeEventArgs e) {
            if (onSimTimeChange != null)
                onSimTimeChange(this, e);
        }

        protected virtual void OnDebugView(object sender, string text) {
            if (onViewDebug != null) {
                onViewDebug(sender, text);
            }
        }

        /// <summary>
        /// With a label, the label is drawn over erased background and the button without erasing;
        /// without one, the button is drawn with erase. The panel is locked so only the final
        /// Invalidate repaints.
        /// </summary>
        private void DrawSignal(Signal signal) {
            lockedPanel = true;
            if (signal.HasDangerLabel()) {
                object[] lab_o ={"Signal", signal.labelOrientation.ToString() };
                DrawWithErase(lab_o, signal.LabelLocation(dangerLabelTree), dangerLabelTree);
                object[] sig_o ={"Signal", new Int((int)signal.Type), signal.SignalAspect.ToString() };
                Draw(sig_o, signal.Location, startButtonTree);
            } else {
                object[] o ={"Signal", new Int((int)signal.Type), signal.SignalAspect.ToString()};
                DrawWithErase(o, signal.Location, startButtonTree);
            }
            lockedPanel = false;
            panel.canvas.Invalidate();
        }
        #endregion
        #region load events / EventHandlers
        protected virtual void OnKeyChange() {
        }
        #endregion
        #region about handling danger signal placement status
        /// <summary>
        /// Ends all four danger modes; each setter also restores the default cursor.
        /// </summary>
        private void ClearPlacingStatus() {
            RemovingDangerLabel = false;
            PlacingDangerLabel = false;
            RemovingDangerHook = false;
            PlacingDangerHook = false;
        }
        #endregion
        #endregion

        #region Properties
        public bool KeyValidated {
            get { return keyValidated; }
            set { keyValidated = value; }
        }


        #region On Occupation change
        public event TrackOccupationChanged trackOccupationChanged;
        #endregion

        #region Danger props
        /// <summary>
        /// Each danger mode setter needs the panel and rmSystem loaded: turning a mode on swaps in
        /// a cursor made from a resource bitmap, turning it off restores the default cursor.
        /// </summary>
        public bool PlacingDangerHook {
            get {
                return placingDangerHook;
            }
            set {
                placingDangerHook = value;
                if (placingDangerHook) {
                    panel.Cursor = CustomCursors.CreateCursor(rmSystem.GetObject("danger_endbutton") as Bitmap, 0, 0);
                } else {
                    panel.Cursor = Cursors.Default;
                }
            }
        }
        public bool RemovingDangerHook {
            get {
                return removingDangerHook;
            }
            set {
                removingDangerHook = value;
                if (removingDangerHook) {
                    panel.Cursor = CustomCursors.CreateCursor(rmSystem.GetObject("danger_endbutton_clear") as Bitmap, 0, 0);
                } else {
                    panel.Cursor = Cursors.Default;
                }
            }
        }
        public bool PlacingDangerLabel {
            get {
                return placingDangerLabel;
            }
            set {
                placingDangerLabel = value;
                if (placingDangerLabel) {
                    panel.Cursor = CustomCursors.CreateCursor(rmSystem.GetObject("danger_generic") as Bitmap, 0, 0);
                } else {
                    panel.Cursor = Cursors.Default;
                }
            }
        }
        public bool RemovingDangerLabel {
            get {
                return removingDangerLabel;
            }
            set {
                removingDangerLabel = value;
                if (removingDangerLabel) {
                    panel.Cursor = CustomCursors.CreateCursor(rmSystem.GetObject("danger_clear_generic") as Bitmap, 0, 0);
                } else {
                    panel.Cursor = Cursors.Default;
                }
            }
        }
        #endregion

        public Random RandomProvider {
            get {
                if (randomProvider == null) {
                    randomProvider = new Random();
                }
                return randomProvider;
            }
        }
        public string ThisBox {
            get { return thisBox; }
            set { thisBox = value; }
        }
        /// <summary>
        /// Returns the current timer time while no revocation is counted, so the stored value
        /// matters only while RevokationCount is above zero.
        /// </summary>
        public DateTime TimeToRouteRevoke {
            get {
                if (revokationCount == 0) {
                    return timer.Now;
                } else {
                    return timeToRouteRevoke;
                }
            }
            set { timeToRouteRevoke = value; }
        }
        public int RevokationCount {
            get { return revokationCount; }
            set { revokationCount = value; }
        }
        public Track SpawnTrackForCallingOut {
            get { return spawnTrackForCallingOut; }
            set { spawnTrackForCallingOut = value; }
        }
        #region Preferences
        public ApplicationSettingsBase Prefs {
            get { return prefs; }
            set { prefs = value; }
        }
        #endregion

        #region Key states
        #region ALT
        public bool ALT {
            get { return alt; }
            set {
                alt = value;
            }
        }
        #endregion
        #region CTRL
        public bool CTRL {
            get { return ctrl; }
            set {
                ctrl = value;
            }
        }
        #endregion
        #region SHIFT
        public bool SHIFT {
            get { return shift; }
            set {
                shift = value;
            }
        }
        #endregion

        #region F1
        public bool F1 {
            get { return f1; }
            set {
                f1 = value;
            }
        }
        #endregion
        #region F2
        public bool F2 {
            get { return f2; }
            set {
                f2 = value;
            }
        }
        #endregion
        #region F3
        public bool F3 {
            get { return f3; }
            set {
                f3 = value;
            }
        }
        #endregion
        #region F4
        public bool F4 {
            get { return f4; }
            set {
                f4 = value;
            }
        }
        #endregion
        #region F5
        /// <summary>
        /// F5 starts label placement after clearing the other modes, so only one danger mode is
        /// active; F6 to F8 follow the same pattern for label removal and hook placement and
        /// removal.
        /// </summary>
        public bool F5 {
            get { return f5; }
            set {
                f5 = value;
                if (f5) {
                    ClearPlacingStatus();
                    PlacingDangerLabel = true;
                }
            }
        }
        #endregion
        #region F6
        public bool F6 {
            get { return f6; }
            set {
                f6 = value;
                if (f6) {
                    ClearPlacingStatus();
                    RemovingDangerLabel = true;
                }
            }
        }
        #endregion
        #region F7
        public bool F7 {
            get { return f7; }
            set {
                f7 = value;
                if (f7) {
                    ClearPlacingStatus();
                    PlacingDangerHook = true;
                }
            }
        }
        #endregion
        #region F8
        public bool F8 {
            get { return f8; }
            set {
                f8 = value;
                if (f8) {
                    ClearPlacingStatus();
                    RemovingDangerHook = true;
                }
            }
        }
        #endregion
        #region F9
        public bool F9 {
            get { return f9; }
            set {
                f9 = value;
            }
        }
        #endregion
        #region F10
        public bool F10 {
            get { return f10; }
            set {
                f10 = value;
            }
        }
        #endregion
        #region F11
        public bool F11 {
            get { return f11; }
            set {
                f11 = value;
            }
        }
        #endregion
        #region F12
        public bool F12 {
            get { return f12; }
            set {
                f12 = value;
            }
        }
        #endregion
        #region ESCAPE
        /// <summary>
        /// Escape cancels whatever danger mode is active.
        /// </summary>
        public bool Escape {
            get { return escape; }
            set {
                escape = value;
                if (escape) {
                    ClearPlacingStatus();
                }
            }
        }
        #endregion

        #region SPACE
        /// <summary>
        /// Space stops the first announce button that is announcing, kills the ring sound and
        /// silences the comm system.
        /// </summary>
        public bool Space {
            get { return space; }
            set {
                space = value;
                if (space) {
                    KillAnAnnouncerButton();
                    soundManager.KillNonRepeating("Ring");
                    SilenceCommRinger();
                }
            }
        }

        private void SilenceCommRinger() {
            commSystem.silence();
        }

        #endregion
        #region + (plus)
        /// <summary>
        /// Plus raises speed by one up to 4, or up to 64 with a debug console. While paused and
        /// below the limit it only restarts the timer, leaving the speed as it was.
        /// </summary>
        public bool Plus {
            get { return plus; }
            set {
                plus = value;
                if (plus) {
                    int MAX = 4;
                    if (debug) {
                        MAX = 64;
                    }
                    // Example: at 3 the speed becomes 4; at 4 without a console nothing happens.
                    if (timer.SpeedMultiplier < MAX) {
                        if (timer.Paused) {
                            timer.Start();
                        } else {
                            timer.SpeedMultiplier += 1;
                        }
                    }
                }
            }
        }
        #endregion
        #region - (minus)
        /// <summary>
        /// Minus lowers speed by one down to 1; at 1 or below it pauses instead. Example: 2 becomes
        /// 1, and the next press pauses.
        /// </summary>
        public bool Minus {
            get { return minus; }
            set {
                minus = value;
                if (minus) {
                    if (timer.SpeedMultiplier > 1) {
                        timer.SpeedMultiplier -= 1;
                    } else if (timer.SpeedMultiplier <= 1) {
                        timer.Pause();
                    }
                }
            }
        }
        #endregion
        #region P (pause)
        /// <summary>
        /// P toggles between paused and running.
        /// </summary>
        public bool P {
            get { return p; }
            set {
                p = value;
                if (p) {
                    if (timer.Paused) {
                        timer.Start();
                    } else {
                        timer.Pause();
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Only the first announcing button found is pressed, and none while a label mode is
        /// active, since the inner check then fails for every button.
        /// </summary>
        private void KillAnAnnouncerButton() {
            foreach (AnnounceButton ab in announcebuttons) {
                if (ab.State == AnnounceButton.AnnounceButtonState.Announce) {
                    if (!(PlacingDangerLabel || RemovingDangerLabel)) {
                        ab.Press();
                        break;
                    }
                }
            }
        }
        #region Greasing
        public event GreasingAdded greasingAdded;
        public event LoadUpdate loadUpdate;
        public event EngineeringWorkAdded workAdded;
        public event FailureScheduled failureScheduled;
        public event ConsistSpeedChange onConsistSpeedChange;

        public event EndSimulation endSimulation;

        /// <summary>
        /// Reports load progress as a fraction to the loadUpdate subscriber.
        /// </summary>
        protected void UpdateLoadValue(double value) {
            if (loadUpdate != null) {
                loadUpdate(value);
            }
        }

        public GamePlay.Greasing greasing;

        public GamePlay.EngineeringWorks works;
        #endregion
        #region Localization
        private LocalizationAgent loc;
        public LocalizationAgent Loc {
            get { return loc; }
            set { loc = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Sets up the timer and salary only; the panel and every element list stay null until Load
        /// runs.
        /// </summary>
        public Sim(Form Parent,
                    ResourceManager rmPanel,
                    ResourceManager rmSystem,
                    DateTime startDateTime,
                    LocalizationAgent localization) {
            // set localization agent
            Loc = localization;
            // Resource managers
            this.rmPanel = rmPanel;
            this.rmSystem = rmSystem;
            // Date and time
            parent = Parent;
            toDelete = new List<string>();
            delayedDelegates = new List<DelayedDelegate>();

            timer = new SimTimer(startDateTime, 120, 1);
            timer.OnTick += new SimTimerTick(timer_OnTick);
            timer.onTimeChange += new TimeChange(timer_onTimeChange);
            salary = new Salary(this);
        }
        /// <summary>
        /// Records a temporary file for deletion in Unload and returns the path, so it can wrap the
        /// expression that creates the file.
        /// </summary>
        private string ForDeletion(string path) {
            toDelete.Add(path);
            return path;
        }

        private void timer_onTimeChange(object sender, TimeChangeEventArgs e) {
            OnSimTimeChange(e);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Attaching a console switches debug output and the debug speed limit on; setting null
        /// switches them off.
        /// </summary>
        public Common.Debug.DebugConsole Console {
            get { return console; }
            set {
                console = value;
                if (console != null) {
                    debug = true;
                } else {
                    debug = false;
                }
            }
        }
        public string TitleBar {
            get {
                return panel.Text;
            }
            set {
                panel.Text = value;
            }
        }
        #endregion

        #region Timer
        /// <summary>
        /// Timer heartbeat: first blinks lights every 800 ms, then runs delayed delegates, the
        /// timetable, greasing and works, failures and fog, and finally updates each consist and
        /// removes those whose Update returned true.
        /// </summary>
        private void timer_OnTick(object sender, EventArgs e) {
            // blinker
            if (timer.Now >= blinkTarget) {
                // The next blink is set from the current time, not from the old target, so a late
                // tick causes no catch-up blinks.
                blinkTarget = timer.Now + TimeSpan.FromMilliseconds(800.0);
                foreach (SwitchKey sk in switchKeys) {
                    // A key with Disparity set blinks its light; any other key shows Off.
                    if (sk.Disparity) {
                        string state = "On";
                        {
                            // The light is On only in the flop phase and only while not flanking,
                            // not designing and not after hasDesigned; otherwise it stays Off.
                            if (!flop)
                            { state = "Off"; }
                            if (flanking) { state = "Off"; }
                            if (designing) { state = "Off"; }
                            if(hasDesigned) { state = "Off"; }
                        }
                        object[] _o = { "SwitchKeyLight", state };
                        FastDraw(_o, new Point(sk.Location.X + sk.LightLeft, sk.Location.Y + sk.LightTop), switchKeyLightTree);
                    } else {
                        object[] _o = { "SwitchKeyLight", "Off" };
                        FastDraw(_o, new Point(sk.Location.X + sk.LightLeft, sk.Location.Y + sk.LightTop), switchKeyLightTree);
                    }
                }
                // Signals showing TurnedDownProceed alternate with the TurnedDown sprite on the
                // same beat.
                foreach (Signal s in signals) {
                    if (s.SignalAspect == Signal.VisualAspect.TurnedDownProceed) {
                        object[] lab_o = { "Signal", new Int((int)s.Type), flop ? Signal.VisualAspect.TurnedDownProceed.ToString() : Signal.VisualAspect.TurnedDown.ToString() };

                        FastDraw(lab_o, new Point(s.Location.X, s.Location.Y), startButtonTree);
                    }
                }
                // Toggled after both loops, so keys and signals share one phase.
                flop = !flop;
            }

            {
                #region check if delayed switch complements to be called
                // The index advances only when an entry stays; List.Remove shifts later entries
                // down, so the same index then holds the next one. Example: with three entries
                // where only the first is due, it is called and removed, and index 0 then refers
                // to the former second entry.
                if (delayedDelegates.Count > 0) {
                    int i = 0;
                    while (i < delayedDelegates.Count) {
                        DelayedDelegate d = delayedDelegates[i];
                        switch (d.DelayType) {
                            case DelayedDelegate.DelayedDelegateType.Time:
                                if (d.CallTime <= timer.Now) {
                                    d.Call();
                                    delayedDelegates.Remove(d);
                                } else {
                                    i++;
                                }
                                break;
                            case DelayedDelegate.DelayedDelegateType.Condition:
                                if (d.ConditionsMet) {
                                    d.Call();
                                    delayedDelegates.Remove(d);
                                } else {
                                    i++;
                                }
                                break;
                        }
                    }
                }
                #endregion
                #region TimeTable update
                if (schedule != null) {
                    schedule.Update();
                }
                #endregion
                #region Greasing
                greasing.Update();
                #endregion
                #region Engineering works
                works.Update();
                #endregion
                #region Failures
                // A fresh schedule is drawn whenever none is pending, including on the tick right
                // after a failure fires.
                if (NextFailureTime == DateTime.MaxValue) { ScheduleFailure(); }
                // Clearing the time first means the next tick reschedules even when this failure
                // does nothing.
                if (NextFailureTime < timer.Now) {
                    NextFailureTime = DateTime.MaxValue;
                    // Failure picks the kind, 0 to 99, and reliabilityRoll, also 0 to 99, is
                    // compared with the Irregularities preference scaled per kind. Example: with
                    // Irregularities 40 and Failure 30, a partial power loss needs a roll below
                    // 20, a 20% chance.
                    int Failure = RandomProvider.Next(0, 100);
                    double reliabilityRoll = RandomProvider.Next(0, 100);
                    double reliability = (int)prefs.PropertyValues["Irregularities"].PropertyValue;

                    Consist randomConsist = consistList.Random(RandomProvider);
                    // Nothing happens when there is no consist or Irregularities is 0, catenary
                    // failures included.
                    if (randomConsist != null && reliability > 0) {
                        // Bands: 0 to 24 full power loss at the full rate, 25 to 49 partial loss
                        // at half, 50 to 74 defective emergency brake at 0.9, and 75 to 99 a
                        // catenary failure with no reliability roll.
                        if (Failure < POORVISIBILITYMIN) {
                            if (reliabilityRoll < reliability) {
                                randomConsist.TriggerFullPowerLoss();
                            }
                        } else if (Failure < 50) {
                            if (reliabilityRoll < (reliability * 0.5)) {
                                randomConsist.TriggerPartialPowerLoss();
                            }
                        } else if (Failure < 75) {
                            if (reliabilityRoll < (reliability * 0.9)) {
                                randomConsist.TriggerDefectiveEmergencyBrake();
                            }
                        } else {
                            int groupNr = RandomProvider.Next(0, catenarySuperGroups.Count - 1);
                            // The duration runs from 120 to 719 and is passed to TriggerFailure as
                            // it is.
                            int failureDuration = RandomProvider.Next(MINFAILUREOFFSET * 12, MAXFAILUREOFFSET * 12);
                            catenarySuperGroups[groupNr].TriggerFailure(failureDuration);
                        }
                    }
                }
                #endregion
                #region Visibility Fog
                UpdateWeather();
                #endregion
                // a temporary list that keeps track of consists to be worn off
                List<Consist> wornOffConsists = new List<Consist>();
                foreach (Consist t in consistList) {
                    // Taken off before it is added, so each consist holds the handler once.
                    t.onStopOrStart -= new ConsistStopStartChange(consist_onStopOrStart);
                    t.onStopOrStart += new ConsistStopStartChange(consist_onStopOrStart);
                    if (t.Update(timer.Now)) { wornOffConsists.Add(t); }
                }
                // worn off consists ready for termination
                foreach (Consist t in wornOffConsists) {
                    // Worn-off consists are killed, dropped from the list by ID and despawned only
                    // after the update loop, so consistList is not changed while it is being
                    // enumerated.
                    t.Kill();
                    consistList.Remove(t.ID);
                    Despawn(t);
                }
            }
        }

        /// <summary>
        /// Forwards a consist's stop or start to onConsistSpeedChange subscribers.
        /// </summary>
        private void consist_onStopOrStart(Consist train) {
            if (onConsistSpeedChange != null) {
                onConsistSpeedChange(train);
            }
        }
        public DateTime WeatherUpdate {
            get { return weatherUpdate; }
            set { weatherUpdate = value; }
        }

        /// <summary>
        /// Updates the weather a couple of times per hour
        /// </summary>
        private void UpdateWeather() {
            // The next update falls 600 to 1199 seconds ahead.
            if (WeatherUpdate < timer.Now) {    // if time to update weather
                WeatherUpdate = timer.Now.AddSeconds(RandomProvider.Next(600, 1200));   // update in 10 - 20 minutes
                double increment = (int)prefs.PropertyValues["Irregularities"].PropertyValue;
                // Both ends move linearly from 2000 toward their targets as Irregularities goes
                // from 0 to 100. Example: at 50, max = 2000 + (400 - 2000) × 0.5 = 1200 and min =
                // 2000 + (25 - 2000) × 0.5 = 1012.5.
                double maxVisibility = POORVISIBILITYMAX + (POORVISIBILITYMAXAT100 - POORVISIBILITYMAX) * increment / 100;
                double minVisibility = POORVISIBILITYMAX + (POORVISIBILITYMIN - POORVISIBILITYMAX) * increment / 100;
                for (int i = 0; i < visibilityGroups.Count; i++) {
                    // The int cast applies before the multiplication, so 1012.5 becomes 1012 and
                    // Next(1012000, 1200000) / 1000 gives a value from 1012 to just below 1200
                    // with three decimals; at 0 irregularities both bounds are 2000000 and every
                    // group gets 2000. Each group gets its own draw.
                    visibilityGroups[i].Visibility = RandomProvider.Next((int)minVisibility * 1000, (int)maxVisibility * 1000) / 1000.0F; // set visibility information
                }                
            }
        }

        /// <summary>
        /// Schedules the next failure 600 to 3599 seconds ahead and reports the time to
        /// failureScheduled.
        /// </summary>
        private void ScheduleFailure() {
            NextFailureTime = timer.Now.AddSeconds(RandomProvider.Next(600, 3600));
            if (failureScheduled != null) {
                failureScheduled(NextFailureTime);
            }
        }
        /// <summary>
        /// Raises OnDeSpawn for a consist that has just been removed.
        /// </summary>
        protected virtual void Despawn(Consist consist) {
            if (OnDeSpawn != null) {
                OnDeSpawn(consist);
            }
        }
        #region Control
        /// <summary>
        /// The first Start sets blinking up: flop starts false and the first blink is 800 ms ahead.
        /// A later Start after Pause keeps the existing target.
        /// </summary>
        public void Start() {
            timer.Start();
            if (blinkTarget == DateTime.MinValue) {
                flop = false;
                blinkTarget = timer.Now + TimeSpan.FromMilliseconds(800.0);
            }
        }
        public void Pause() {
            timer.Pause();
        }
        #endregion


        #endregion

        #region Methods
        #region Loading

        #region Load time table and parse
        /// <summary>
        /// Uses the embedded timetable when the preference asks for it or the key is not validated.
        /// Otherwise it loads the preferred file when that exists and asks for a file only when it
        /// does not; the configured folder, or the parent folder when it does not exist, only sets
        /// where the dialog opens.
        /// </summary>
        private void LoadTimeTable() {
            if ((bool)Prefs.PropertyValues["UseDefaultTimeTable"].PropertyValue || !KeyValidated) {
                LoadTimeTableFromResource();
            } else {
                string prefpath = "";
                if (Directory.Exists((string)Prefs.PropertyValues["TimeTablePath"].PropertyValue)) {
                    prefpath = (string)Prefs.PropertyValues["TimeTablePath"].PropertyValue;
                } else {
                    prefpath = "..\\";
                }
                string preferred = (string)Prefs.PropertyValues["PreferredTimeTable"].PropertyValue;
                if (File.Exists(preferred)) {
                    LoadTimeTableFromDisk(preferred);
                } else {
                    OpenFileDialog ofD = new OpenFileDialog();
                    ofD.AddExtension = true;
                    ofD.CheckFileExists = true;
                    ofD.CheckPathExists = true;
                    ofD.Title = Loc.Get(68, "Select Custom Timetable");
                    ofD.DefaultExt = "mdb";
                    ofD.DereferenceLinks = true;
                    ofD.InitialDirectory = prefpath;
                    ofD.Filter = "MS Access DB (*.mdb)|*.mdb|All Files|*.*";
                    ofD.FilterIndex = 0;

                    // A cancelled dialog loads no timetable, leaving schedule null; the tick
                    // checks for that.
                    if (ofD.ShowDialog() == DialogResult.OK) {
                        LoadTimeTableFromDisk(ofD.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// The embedded bytes go to a temporary file, recorded for deletion, because the connection
        /// string takes a file path.
        /// </summary>
        private void LoadTimeTableFromResource() {
            byte[] b = rmPanel.GetObject(RESOURCETIMETABLE) as byte[];
            using (MemoryStream ms = new MemoryStream(b)) {
                LoadTimeTableFromDisk(ForDeletion(TempFile.WriteFile(ms)));
            }
        }

        /// <summary>
        /// Opens the file through a Jet OLE DB connection, loads consist physics into consistList,
        /// builds the schedule from the same connection and disposes it. Each failure shows a
        /// message box and asks the application to exit. consistList must exist before this runs.
        /// </summary>
        private void LoadTimeTableFromDisk(string path) {
            string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";";
            DBXFer transfer = null;
            try {
                transfer = new DBXFer(ConnectionString);
            } catch (Exception) {
                MessageBox.Show("There was a problem connecting to the timetable, using connection string: \r\n\r\n" + ConnectionString, "Timetable Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Application.Exit does not stop this method, so the following steps still run
                // with transfer possibly null.
                Application.Exit();
            }
            try {
                consistList.LoadConsistPhysics(transfer);
            }
            catch (TimeTableException Ex12) {
                MessageBox.Show(Ex12.Message, "Physics Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception Ex11) {
                MessageBox.Show(Ex11.ToString(), "Physics Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }

            try {
                schedule = new Schedule(transfer, this, prefs);
            }
            catch (TimeTableException Ex) {
                MessageBox.Show(Ex.Message, "TimeTable Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            } catch (Exception Ex2) {
                MessageBox.Show(Ex2.ToString(), "TimeTable Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            if (transfer != null) {
                transfer.Dispose();
            }
        }
        #endregion
        #region Load Platform Data
        /// <summary>
        /// Builds platforms from the XML resource: each Location holds platforms, and each
        /// platform's child nodes are track segments. Consecutive segments with the same public
        /// number share one Platform, which each segment's track gets.
        /// </summary>
        private void LoadPlatforms() {
            platforms = new List<Platform>();
            XmlDataDocument xmlD = new XmlDataDocument();
            string platformStrings = rmPanel.GetString("platforms");
            xmlD.LoadXml(platformStrings);

            // find all station nodes
            XmlNodeList stations = xmlD.GetElementsByTagName("Location");
            // for each station node
            foreach (XmlNode station in stations) {
                // get its platforms
                XmlNodeList platforms = station.ChildNodes;
                foreach (XmlNode platform in platforms) {
                    // for each platform, fetch the track segments...
                    XmlNodeList tracks = platform.ChildNodes;
                    int lastPublicNumber = -1;
                    Platform activePlatform = null;
                    foreach (XmlNode track in tracks) {
                        int publicNumber = Convert.ToInt32(track.Attributes["public"].Value);
                        Track t = TrackByDescription(track.Attributes["name"].Value);
                        // A new Platform starts whenever the public number differs from the
                        // previous segment's. Example: numbers 1, 1, 2 give two platforms; 1, 2, 1
                        // give three.
                        if (publicNumber != lastPublicNumber) {
                            lastPublicNumber = publicNumber;
                            PreferredPlatformStop pps;
                            // R and L select a preferred stop side; any other value means Middle.
                            if (track.Attributes["preferredStop"].Value == "R") {
                                pps = PreferredPlatformStop.Right;
                            } else if (track.Attributes["preferredStop"].Value == "L") {
                                pps = PreferredPlatformStop.Left;
                            } else {
                                pps = PreferredPlatformStop.Middle;
                            }
                            activePlatform = new Platform(
                                                     station.Attributes["name"].Value,  // description
                                                     platform.Attributes["name"].Value, // name
                                                     lastPublicNumber, // public number
                                                     pps,
                                                     Convert.ToInt32(track.Attributes["distanceFromSignalLeft"].Value),
                                                     Convert.ToInt32(track.Attributes["distanceFromSignalRight"].Value)); // from this segment, create a platform object
                            this.platforms.Add(activePlatform);
                        }
                        // TrackByDescription returns null for an unknown name, and this assignment
                        // needs a track.
                        t.Platform = activePlatform;    // set the current platform as the track's platform field
                        if (Console != null) {
                            Console.Write("Platform " + activePlatform.ToString() + " attached to track " + t.ToString() + ".", Severity.Trivial);
                        }
                    }
                }
            }
        }
        #endregion

        #region CreatePanel
        /// <summary>
        /// Creates the hidden panel form, shows the background image, sizes the form and hooks the
        /// canvas mouse events to this class.
        /// </summary>
        private void CreatePanel(Form Parent) {
            panel = new PanelForm(Parent, console);
            panel.Hide();

            #region apply background
            // The same background resource is read again by the erase methods to restore pixels.
            panel.Image = (Image)rmPanel.GetObject("background");
            #endregion
            // The width leaves a 10-pixel margin from the screen; the height is fixed at 2000
            // pixels. Both reuse the failure and visibility constants for their values, and both
            // are kept within the panel's MaximumSize, which Mono does not apply by itself.
            panel.Size = new Size(Math.Min(Screen.PrimaryScreen.Bounds.Width - MINFAILUREOFFSET, panel.MaximumSize.Width), Math.Min(POORVISIBILITYMAX, panel.MaximumSize.Height));

            #region attach handlers
            panel.canvas.MouseDown += new MouseEventHandler(canvas_MouseDown);
            panel.canvas.MouseMove += new MouseEventHandler(canvas_MouseMove);
            panel.canvas.MouseUp += new MouseEventHandler(canvas_MouseUp);
            panel.canvas.MouseLeave += new EventHandler(canvas_MouseLeave);
            #endregion

            panel.Text = Loc.Get(44, "Panel");
        }

        #endregion

        #region Create the XML trees that tell where each chip is in the spritesheets
        /// <summary>
        /// Every Create method reads sprite sizes through these trees, so this has to run before
        /// them.
        /// </summary>
        private void CreateTrees() {
            if (debug && console != null) { console.Write("Building data trees...", Severity.Trivial); }

            LoadSpecificTree("switches", ref switchTree);
            LoadSpecificTree("startbuttons", ref startButtonTree);
            LoadSpecificTree("endbuttons", ref endButtonTree);
            LoadSpecificTree("switchkeys", ref switchKeyTree);
            LoadSpecificTree("tracks", ref trackTree);
            LoadSpecificTree("announcebuttons", ref announceTree);
            LoadSpecificTree("sendbuttons", ref sendButtonTree);
            LoadSpecificTree("sounds", ref soundTree);
            LoadSpecificTree("switchkeylights", ref switchKeyLightTree);
            LoadSpecificTree("sectionlights", ref sectionLightTree);
            LoadSpecificTree("dangerlabels", ref dangerLabelTree);
        }
        /// <summary>
        /// The tree XML is a string resource in rmSystem under the tree's name.
        /// </summary>
        private void LoadSpecificTree(String treeName, ref XMLTree tree) {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(rmSystem.GetObject(treeName) as string);
            tree = new XMLTree(xd);
        }
        #endregion

        #region Create switchkeys
        /// <summary>
        /// Builds the switch keys from the CSV resource: columns 1, 2, 4 and 5 and the location in
        /// 6 and 7 feed the constructor, and columns 0 and 3 are not read. The first key's sprite
        /// size is used for every key's hit rectangle. Any exception shows a message box and skips
        /// the remaining keys.
        /// </summary>
        private void CreateSwitchKeys() {
            try {
                /*
                 * Switch Key sprite sheet
                 * Column 0 - Normal (16x16)
                 * Column 1 - Reverse (16x20)
                 * Column 2 - In the middle (16x16)
                 */
                SwitchKey.soundTree = soundTree;
                SwitchKey.rm = rmSystem;


                object[] objMiddle = { "SwitchKey", SwitchKeyState.Neutral.ToString() };
                object[] objThrown = { "SwitchKey", SwitchKeyState.Reverse.ToString() };
                object[] objNormal = { "SwitchKey", SwitchKeyState.Normal.ToString() };

                Bitmap bmpThrown = rmSystem.GetObject(switchKeyTree.GetString(objThrown)) as Bitmap;
                Bitmap bmpMiddle = rmSystem.GetObject(switchKeyTree.GetString(objMiddle)) as Bitmap;
                Bitmap bmpNormal = rmSystem.GetObject(switchKeyTree.GetString(objNormal)) as Bitmap;

                // SwitchKey.bmps is static and shared by all keys; Unload disposes these bitmaps.
                SwitchKey.bmps[1] = bmpMiddle;
                SwitchKey.bmps[0] = bmpNormal;
                SwitchKey.bmps[2] = bmpThrown;

                switchKeys = new List<SwitchKey>();

                List<List<string>> parsed = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("switchkeys") as string);
                Size size_sw = Size.Empty;
                foreach (List<string> p in parsed) {
                    SwitchKey switchKey = new SwitchKey(Convert.ToInt32(p[1]),
                                                    Convert.ToInt32(p[2]),
                                                    p[4].Trim('"'),
                                                    p[5].Trim('"'),
                                                    new Point(Convert.ToInt32(p[6]), Convert.ToInt32(p[7])));
                    // Only onChange is wired; sk_onChange plays the sound and repaints.
                    switchKey.onChange += new OnChange(sk_onChange);
                    switchKey.panel = this.panel;
                    switchKeys.Add(switchKey);

                    {
                        if (size_sw.IsEmpty) {
                            object[] o ={"SwitchKey", switchKey.State.ToString(),"NoDanger"};
                            Bitmap bmpo = rmSystem.GetObject(switchKeyTree.GetString(o)) as Bitmap;
                            size_sw = bmpo.Size;
                            bmpo.Dispose();
                        }
                        Rectangle HitRect = new Rectangle(switchKey.Location, size_sw);
                        hitpoints.Add(HitRect, switchKey);
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message + "\r\n\r\n" + e.InnerException);
            }
        }
        #endregion
        #region Create Switches
        /// <summary>
        /// Builds switches from the switches CSV, columns 0 to 9, after setting the static members
        /// every Switch shares. The first switch's sprite size serves as the hit rectangle for all
        /// of them.
        /// </summary>
        private void CreateSwitches() {
            Switch.simulation = this;
            if (debug && (console != null))
                console.Write("Creating switches...", Severity.Trivial);
            switches = new List<Switch>();
            // These events are static, so each Sim adds its handlers here and Unload removes them.
            Switch.stateChange += new SwitchStateChange(switch_stateChange);
            Switch.commandedStateChange += new SwitchStateChange(switch_commandedStateChange);
            Switch.stateChangeRealLife += new SwitchStateRealLifeChange(switch_stateChangeRealLife);
            Switch.rm = rmSystem;
            Switch.simTimer = timer;
            Switch.soundTree = soundTree;

            List<List<string>> parsed_sw = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("switches") as string);
            Size size_sw = Size.Empty;
            foreach (List<string> p in parsed_sw) {
                Switch sw = new Switch(Convert.ToInt32(p[0]),
                            new Point(Convert.ToInt32(p[1]), Convert.ToInt32(p[2])),
                            (Switch.SwitchType)Convert.ToInt32(p[3]),
                            Convert.ToInt32(p[4]),
                            Convert.ToInt32(p[5]),
                            Convert.ToInt32(p[6]),
                            Convert.ToInt32(p[7]),
                            p[8].Trim('"'),
                            p[9].Trim('"'),
                            rmSystem,
                            soundTree,
                            timer);

                sw.lockchange += new SwitchLockChange(sw_lockchange);

                switches.Add(sw);

                if (switches.Count == 1) {
                    // draw this switch to determine the width and height of its resource
                    object[] _o ={"Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString};
                    Bitmap o = rmSystem.GetObject(switchTree.GetString(_o)) as Bitmap;
                    size_sw = o.Size;
                    o.Dispose();
                }
                Rectangle swRect = new Rectangle(sw.Location, size_sw);
                hitpoints.Add(swRect, sw);
            }
        }
        #endregion

        #region Link heavy freight signs to their respective trigger signals
        /// <summary>
        /// Resolves each signal's heavy-freight trigger names now that every signal exists, so
        /// triggers may name signals listed later in the resource. The quoted string is split on
        /// underscores, "A_B" giving triggers A and B; an unknown name is passed on as null.
        /// </summary>
        private void LinkHeavyFreightSigns() {
            char[] underscore ={ '_' };
            char[] doublequotes ={ '"' };
            foreach (KeyValuePair<Signal, string> kvp in heavySignalData) {
                // get the signal
                Signal s = kvp.Key;
                // split up the triggerstring
                // signals are comma separated, so need to unquote and unquote
                string[] triggerset = kvp.Value.Trim(doublequotes).Split(underscore);
                // for each trigger
                foreach (string ts in triggerset) {
                    // find the signal
                    Signal trigger = SignalByName(ts);
                    // pass it to the signal that has this object as heavyFreightTrigger
                    s.AddHeavyTrigger(trigger);
                }
            }
            heavySignalData = null; // release data, not necessary
        }
        #endregion
        #region Link permissive tracks to their respective trigger signals
        /// <summary>
        /// Attaches each permissive signal's tracks, resolved by description, so it must run after
        /// CreateTracks; an unknown name is passed on as null.
        /// </summary>
        private void LinkPermissiveTracksToSignals() {
            foreach (KeyValuePair<Signal, string[]> kvp in permissiveTrackData) {
                foreach (string trackstr in kvp.Value) {
                    Track t = TrackByDescription(trackstr);
                    kvp.Key.AddPermissiveTrack(t);
                }
            }
        }
        #endregion
        #region CreateSignals
        /// <summary>
        /// Builds signals from the signalbuttons CSV and wires each signal event to the handlers
        /// above. Names in columns 9 and 11 are stored for later linking because they may refer to
        /// signals and tracks that do not exist yet.
        /// </summary>
        private void CreateSignals() {
            permissiveTrackData = new Dictionary<Signal,string[]>();
            heavySignalData = new Dictionary<Signal, string>();
            if (debug && (console != null))
                console.Write("Creating Signals...", Severity.Trivial);
            activeSignals = new List<Signal>();
            signals = new List<Signal>();
            List<List<string>> parsed_s = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("signalbuttons") as string);
            Size size_sg = Size.Empty;
            foreach (List<string> p in parsed_s) {
                // Column 8 counts as direct acting only when it is exactly 1 after trimming.
                bool IsDirectActingAtDistant = p[8].Trim() == "1";
                Signal sg = new Signal(Convert.ToInt32(p[0]),
                                        new Point(Convert.ToInt32(p[1]), Convert.ToInt32(p[2])),
                                        (Signal.SignalType)Convert.ToInt32(p[3]),
                                        Convert.ToBoolean(Convert.ToInt32(p[4])),
                                        p[5].Trim('"'),
                                        (DangerLabel.OrientationType)Convert.ToInt32(p[6].Trim('"')),
                                        Convert.ToDouble(p[7]),
                                        IsDirectActingAtDistant,
                                        rmSystem,
                                        soundTree);
                // Only non-empty trigger strings are stored, so LinkHeavyFreightSigns sees only
                // signals that have triggers.
                string trigs = p[9].Trim('"');
                if (trigs.Length > 0) {
                    heavySignalData.Add(sg, trigs);
                }
                // Column 10 is read as 0 or non-zero; for permissive signals column 11 holds
                // underscore-separated track names.
                sg.IsPermissive = Convert.ToBoolean(Convert.ToInt32(p[10]));
                if (sg.IsPermissive) {
                    char[] underscore = {'_'};
                    string[] pTracks = p[11].Trim('"').Split(underscore);
                    permissiveTrackData.Add(sg, pTracks);
                }
                sg.OnPress += new OnPress(signal_OnPress);
                sg.OnPull += new OnPull(signal_OnPull);
                sg.OnTurnDown += new OnTurnDown(signal_OnTurnDown);
                sg.OnTurnUp += new OnTurnUp(signal_OnTurnUp);
                sg.OnTurnNormal += new OnTurnNormal(signal_OnTurnNormal);
                sg.OnProceed += new OnProceed(signal_OnProceed);
                sg.OnTurnDownProceed += new OnTurnDownProceed(signal_OnTurnDownProceed);
                sg.OnTurnUpProceed += new OnTurnUpProceed(signal_OnTurnUpProceed);
                sg.OnNormal += new OnNormal(signal_OnNormal);
                sg.OnTurnDownNormal += new OnNormalDown(signal_OnTurnDownNormal);
                sg.OnTurnUpNormal += new OnNormalUp(signal_OnTurnUpNormal);
                sg.OnActivated += new OnActivated(signal_OnActivated);
                sg.onWarningChange += new OnWarningChange(signal_onWarningChange);

                signals.Add(sg);
                sg.simulation = this;
                // The first signal's sprite size is used for every signal's hit rectangle.
                if (size_sg.IsEmpty) {
                    // draw this signal to determine the width and height of its resource
                    object[] o ={"Signal", new Int((int)sg.Type), sg.SignalAspect.ToString()};
                    Bitmap s = rmSystem.GetObject(startButtonTree.GetString(o)) as Bitmap;
                    size_sg = s.Size;
                    s.Dispose();
                }
                hitpoints.Add(new Rectangle(sg.Location, size_sg), sg);
            }
        }
        #endregion

        #region Create End buttons
        /// <summary>
        /// Builds end buttons from the endbuttons CSV; their numbers come from the row order
        /// starting at 0, not from a column.
        /// </summary>
        private void CreateEndButtons() {
            if (debug && (console != null))
                console.Write("Creating End Buttons...", Severity.Trivial);
            endbuttons = new List<EndButton>();
            List<List<string>> parsed_e = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("endbuttons") as string);
            Size size_eb = Size.Empty;
            int number = 0;
            foreach (List<string> p in parsed_e) {
                EndButton eb = new EndButton(number,
                                            p[5].Trim('"'),
                                             new Point(Convert.ToInt32(p[1]), Convert.ToInt32(p[2])),
                                             Convert.ToBoolean(Convert.ToInt32(p[4])),
                                             (DangerLabel.OrientationType)Convert.ToInt32(p[6]),
                                             rmSystem,
                                             soundTree);

                number++;
                eb.onWarningChange += new OnEndButtonWarningChange(endbutton_onWarningChange);
                // Column 3 chooses colour and direction: 0 to 5 give the black plain, down and up
                // buttons, 100 to 106 the blue and red ones. Any other code leaves both as the
                // constructor set them.
                switch (Convert.ToInt32(p[3])) {
                    case 0:
                        eb.ButtonType = EndButton.Type.Black;
                        eb.direction = EndButton.Direction.Left;
                        break;
                    case 1:
                        eb.ButtonType = EndButton.Type.Black;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 2:
                        eb.ButtonType = EndButton.Type.BlackDown;
                        eb.direction = EndButton.Direction.Left;
                        break;
                    case 3:
                        eb.ButtonType = EndButton.Type.BlackDown;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 4:
                        eb.ButtonType = EndButton.Type.BlackUp;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 5:
                        eb.ButtonType = EndButton.Type.BlackUp;
                        eb.direction = EndButton.Direction.Left;
                        break;
                    case 100:
                        eb.ButtonType = EndButton.Type.Blue;
                        eb.direction = EndButton.Direction.Left;
                        break;
                    case 101:
                        eb.ButtonType = EndButton.Type.Blue;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 102:
                        eb.ButtonType = EndButton.Type.Red;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 103:
                        eb.ButtonType = EndButton.Type.BlueUp;
                        eb.direction = EndButton.Direction.Left;
                        break;
                    case 104:
                        eb.ButtonType = EndButton.Type.RedUp;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 105:
                        eb.ButtonType = EndButton.Type.RedDown;
                        eb.direction = EndButton.Direction.Right;
                        break;
                    case 106:
                        eb.ButtonType = EndButton.Type.Red;
                        eb.direction = EndButton.Direction.Left;
                        break;
                }
                eb.onPress += new OnEndButtonPress(endbutton_onPress);
                eb.onPressPrevent += new OnEndButtonPressPrevent(endbutton_onPressPrevent);
                endbuttons.Add(eb);
                if (size_eb.IsEmpty) {
                    // draw this endbutton to determine the width and height of its resource
                    object[] o ={"EndButton", new Int((int)eb.direction), eb.ButtonType.ToString()};
                    Bitmap b = rmSystem.GetObject(endButtonTree.GetString(o)) as Bitmap;
                    size_eb = b.Size;
                    b.Dispose();
                }
                Rectangle ebRect = new Rectangle(eb.Location, size_eb);

                hitpoints.Add(ebRect, eb);
            }
        }
        #endregion

        #region CreateSendButtons
        /// <summary>
        /// Builds send buttons; column 2 lists switch key descriptions joined by underscores, which
        /// LinkSendButtonsToSwitchKeys later turns into key objects.
        /// </summary>
        private void CreateSendButtons() {
            if (debug && (console != null))
                console.Write("Creating Send Buttons...", Severity.Trivial);
            sendbuttons = new List<SendButton>();
            List<List<string>> parsed_sb = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("sendbuttons") as string);
            Size size_sb = Size.Empty;
            foreach (List<string> p in parsed_sb) {
                char[] r ={ '"' };

                // convert the sendbutton switchKeyLinks strings into a string array, and then into a switchkey array.

                string scheduleAsString = (p[2].Trim(r));
                char[] underscore ={ '_' };
                string[] scheduleSwitchKeys = scheduleAsString.Split(underscore);
                SendButton sb = new SendButton(new Point(Convert.ToInt32(p[0]), Convert.ToInt32(p[1])),
                                                scheduleSwitchKeys,
                                                rmSystem,
                                                soundTree);
                sb.OnDown += new SendButtonDown(sendbutton_OnDown);
                sb.OnUp += new SendButtonUp(sendbutton_OnUp);
                sendbuttons.Add(sb);
                if (size_sb.IsEmpty) {
                    // draw this sendbutton to determine the width and height of its resource
                    object[] o ={"SendButton", sb.state.ToString()};
                    Bitmap b = rmSystem.GetObject(sendButtonTree.GetString(o)) as Bitmap;
                    size_sb = b.Size;
                    b.Dispose();
                }
                Rectangle sbRect = new Rectangle(sb.Location, size_sb);
                hitpoints.Add(sbRect, sb);
            }
        }
        #endregion

        #region Create announce buttons
        /// <summary>
        /// Builds announce buttons, resolving tracks in columns 2 and 5 and the signal in column 4,
        /// so tracks and signals must already exist.
        /// </summary>
        private void CreateAnnounceButtons() {
            if (debug && (console != null))
                console.Write("Creating Announcement Buttons...", Severity.Trivial);
            announcebuttons = new List<AnnounceButton>();
            List<List<string>> parsed_e = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("announcebuttons") as string);
            Size size_ab = Size.Empty;
            foreach (List<string> p in parsed_e) {
                char[] r ={ '"' };
                Point pntLocation = new Point(Convert.ToInt32(p[0]), Convert.ToInt32(p[1]));

                int iDirection = Convert.ToInt32(p[3]);

                AnnounceButton ab = new AnnounceButton(pntLocation,
                                                        (Direction)iDirection,
                                                        TrackByDescription(p[2].Trim(r)),
                                                        SignalByName(p[4].Trim(r)),
                                                        TrackByDescription(p[5].Trim(r)));

                announcebuttons.Add(ab);
                ab.onStateChange += new AnnounceButton.OnAnnounceButtonStateChange(announcebutton_onStateChange);
                if (size_ab.IsEmpty) {
                    // draw this announcebutton to determine the width and height of its resource
                    object[] o ={"AnnounceButton", ab.State.ToString()};
                    Bitmap b = rmSystem.GetObject(announceTree.GetString(o)) as Bitmap;
                    size_ab = b.Size;
                    b.Dispose();
                }
                Rectangle abRect = new Rectangle(ab.Location, size_ab);
                hitpoints.Add(abRect, ab);
            }
        }
        #endregion

        #region Create Mirrors
        /// <summary>
        /// Adds mirror locations to tracks. Each row is a track description followed by triples of
        /// mirror type, X and Y: a row "T",0,10,20,1,30,40 adds two mirrors to T. Rows naming an
        /// unknown track are skipped, and any exception silently ends the parsing.
        /// </summary>
        private void CreateMirrors() {
            // mirror parsing
            // parse the file inserted
            string objectstr = "";
            char[] removeThese = { '"' };
            {
                try {
                    objectstr = (string)rmPanel.GetObject("mirrors");
                    List<List<string>> mirrorsParsed = Parser.ParseCommaSeparatedResource(objectstr);
                    foreach (List<string> mirFile in mirrorsParsed) {
                        string description = mirFile[0].Trim(removeThese);
                        // j steps by three from column 1; a row whose last triple is incomplete
                        // throws on the missing column, and the catch ends all parsing.
                        for (int j = 1; j < mirFile.Count; j += 3) {
                            Track.MirrorType mirType = (Track.MirrorType)Convert.ToInt32(mirFile[j]);
                            int mirX = Convert.ToInt32(mirFile[j + 1]);
                            int mirY = Convert.ToInt32(mirFile[j + 2]);

                            {
                                Track t = TrackByDescription(description);
                                if (t != null) {
                                    t.AddMirror(mirType, mirX, mirY);
                                }
                            }
                        }
                    }
                } catch (Exception) {
                }
            }
        }

        #endregion

        #region CreateTracks
        /// <summary>
        /// Builds tracks from the tracks CSV and indexes them by description; needs the signals,
        /// because columns 5 and 6 are resolved to left and right signals.
        /// </summary>
        private void CreateTracks() {
            trackHashed = new Hashtable();
            Track.simTimer = timer;
            Track.soundTree = soundTree;
            Track.rm = rmPanel;
            if (debug && (console != null))
                console.Write("Creating Tracks...", Severity.Trivial);

            String prefixBlock = "BLOCK_";
            tracks = new List<Track>();
            List<List<string>> parsed_t = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("tracks") as string);
            foreach (List<string> p in parsed_t) {
                char[] q ={ '"' };
                char[] r ={ '_' };
                // Column 8 is split on underscores with empty parts dropped, so an empty field
                // gives an empty array.
                string[] rg = p[8].Trim(q).Split(r, StringSplitOptions.RemoveEmptyEntries);

                Signal sigLeft = SignalByName(p[5].Trim(q));
                Signal sigRight = SignalByName(p[6].Trim(q));
                Track t = new Track(new Point(Convert.ToInt32(p[0]), Convert.ToInt32(p[1])),
                        (Track.Type)Convert.ToInt32(p[2]),
                        Convert.ToInt32(p[3]),
                        Convert.ToInt32(p[4]),
                        sigLeft,
                        sigRight,
                        p[7].Trim(q),
                        rg,
                        null,
                        (Direction)Convert.ToInt32(p[10]),
                        p[13].Trim(q),
                        p[14].Trim(q)
                        );
                t.NearestSignal = p[11].Trim(q);
                t.FriendlyName = p[12].Trim(q);
                t.IsWrongLine = Convert.ToBoolean(Convert.ToInt32(p[15].Trim(q)));
                tracks.Add(t);
                // Hashtable.Add throws on a duplicate description, which would end Load.
                trackHashed.Add(t.Description, t);
                t.OnDeoccupy += new OnTrackOccupy(track_OnDeoccupy);
                t.OnOccupy += new OnTrackOccupy(track_OnOccupy);
                t.simulation = this;

                // A side without a signal whose name starts with BLOCK_ keeps that name as a block
                // ID, which LinkTracksToSections resolves once the sections exist.
                if (sigRight == null) {
                    if (p[6].Trim(q).StartsWith(prefixBlock)) {
                        t.blockRight = p[6].Trim(q);
                    }
                }
                if (sigLeft == null) {
                    if (p[5].Trim(q).StartsWith(prefixBlock)) {
                        t.blockLeft = p[5].Trim(q);
                    }
                }

            }
        }
        #endregion

        #region CreateSections / Create Automatic Block Sections
        /// <summary>
        /// Builds automatic block sections from the sections CSV. Only Master sections are
        /// clickable, and all of them use the size of the first master's Left/Unlocked sprite.
        /// </summary>
        private void CreateSections() {
            bool createdSectionButtons = false;
            Size size_section = Size.Empty;
            if (debug && (console != null))
                console.Write("Creating Automatic Block Sections...", Severity.Trivial);
            sections = new List<Section>();

            List<List<string>> parsed_sec = Parser.ParseCommaSeparatedResource(rmPanel.GetObject("sections") as string);
            foreach (List<string> p in parsed_sec) {
                char[] q ={ '"' };
                Section.Type type = Section.Type.Passive;
                int buttonType = Convert.ToInt32(p[0]);
                Section.CallForTrains callInForTrains = (Section.CallForTrains)(Convert.ToInt32(p[19]));
                // Button type 4 is read as 3, so both codes give the same Section.Type.
                if (buttonType == 4) {
                    buttonType = 3;
                    type = (Section.Type)buttonType;
                } else {
                    type = (Section.Type)buttonType;
                }

                Section s = new Section(type,                                         // type
                            Convert.ToInt32(p[1]),                                  // ID
                            Convert.ToInt32(p[2]),                                  // Auftrag / forced train direction
                            Convert.ToInt32(p[3]),                                  // training section
                            (Section.Symmetry)Convert.ToInt32(p[4]),                // Symmetry type
                            TrackByDescription(p[5].Trim(q)),                       // trackleft
                            p[6].Trim(q),                                           // masterleft
                            TrackByDescription(p[7].Trim(q)),                       // trackright
                            p[8].Trim(q),                                           // masterright
                            p[9].Trim(q),                                           // internal controller name
                            new Point(Convert.ToInt32(p[10]), Convert.ToInt32(p[11])),      // mastercontrol location
                            new Point(Convert.ToInt32(p[12]), Convert.ToInt32(p[13])),      // symmetry type location
                            new Point(Convert.ToInt32(p[14]), Convert.ToInt32(p[15])),      // track location
                            new Point(Convert.ToInt32(p[16]), Convert.ToInt32(p[17])),
                            (Direction)Convert.ToInt32(p[18]),
                            new OnMasterButtonChange(section_onMasterButtonChange),
                            this
                            );
                s.CallInForTrains = callInForTrains;

                s.onSectionDirectionLeftChange += new OnSectionDirectionLeftChange(section_onSectionDirectionLeftChange);
                s.onSectionDirectionRightChange += new OnSectionDirectionRightChange(section_onSectionDirectionRightChange);
                s.onSectionOccupy += new OnSectionOccupy(section_onSectionOccupy);
                s.onSectionDeoccupy += new OnSectionDeoccupy(section_onSectionDeoccupy);
                s.onMasterSound += new OnMasterSound(section_onMasterSound);
                s.commsystem = commSystem;
                sections.Add(s);
                {
                    if (s.SectionType == Section.Type.Master) {
                        if (createdSectionButtons == false) {
                            object[] ob ={"SectionLight", "Left", "Unlocked" };
                            Bitmap bmpo = rmSystem.GetObject(sectionLightTree.GetString(ob)) as Bitmap;
                            size_section = bmpo.Size;
                            bmpo.Dispose();
                            createdSectionButtons = true;
                        }
                        Rectangle buttonHit = new Rectangle(s.ButtonLocation, size_section);
                        hitpoints.Add(buttonHit, s);
                    }
                }

                if (debug && (console != null)) {
                    console.Write("Added automatic block section '" + s.Description + "'.", Severity.Trivial);
                }
            }
        }
        #endregion

        #region LoadStaffNames
        /// <summary>
        /// Reads first and last names from the staffnames XML; keys run 0, 1, 2 and on in document
        /// order.
        /// </summary>
        private void LoadStaffNames() {
            staffNames = new Dictionary<int, StaffName>();
            XmlDocument xd = new XmlDocument();
            string staffStrings = rmPanel.GetString("staffnames");
            xd.LoadXml(staffStrings);

            XmlNodeList names = xd.GetElementsByTagName("Name");
            int i = 0;
            foreach (XmlNode name in names) {
                StaffName sn = new StaffName(name.Attributes["first"].Value, name.Attributes["last"].Value);
                staffNames.Add(i, sn);
                i++;
            }
        }

        public StaffName RandomName {
            get {
                // With an empty staffNames, Next(0, -1) throws ArgumentOutOfRangeException.
                return staffNames[RandomProvider.Next(0, staffNames.Count - 1)];
            }
        }

        #endregion

        #region Init. Panel Elements
        /// <summary>
        /// Puts every switch in Normal for its commanded, shown and real-life states with Events
        /// off around the assignments, then paints it directly.
        /// </summary>
        private void InitSwitches() {
            foreach (Switch sw in switches) {
                sw.Events = false;
                sw.CommandedState = Switch.State.Normal;
                sw.SwitchState = Switch.State.Normal;
                sw.SwitchStateRealLife = Switch.State.Normal;
                sw.Events = true;

                object[] obj ={"Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString};
                FastDraw(obj, sw.Location, switchTree);
            }
        }
        /// <summary>
        /// Switch keys get the same treatment and start Neutral.
        /// </summary>
        private void InitSwitchKeys() {
            foreach (SwitchKey sk in switchKeys) {
                sk.Events = false;
                sk.State = SwitchKeyState.Neutral;
                sk.Events = true;

                object[] obj ={"SwitchKey", sk.State.ToString(),sk.Danger?"Danger":"NoDanger"};
                FastDraw(obj, sk.Location, switchKeyTree);
            }
        }
        /// <summary>
        /// Creates the sound manager on the preferred device, falling back to the default device
        /// when the stored value is not a valid GUID or the constructor throws, then registers each
        /// sound under the name the handlers play. Every file goes to a temporary path recorded for
        /// deletion.
        /// </summary>
        private void InitSounds() {
            try {
                Guid AudioCardGUID = new Guid((string)prefs.PropertyValues["SoundDevice"].PropertyValue);
                soundManager = new SoundManager(panel.Handle, AudioCardGUID);
            } catch {
                soundManager = new SoundManager(panel.Handle);
            }

            soundManager.Volume = (int)prefs.PropertyValues["Volume"].PropertyValue;
            soundManager.Mute = !(bool)prefs.PropertyValues["Sounds"].PropertyValue;

            Stream stream;
            // Element sounds come from the first element of each kind; an empty list leaves its
            // sounds unregistered.
            if (switches.Count > 0) {
                stream = switches[0].SwitchSound;
                soundManager.AddFile("switch", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();
            }
            if (switchKeys.Count > 0) {
                stream = switchKeys[0].SwitchKeyNeutral;
                soundManager.AddFile("SwitchKeyNeutral", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();

                stream = switchKeys[0].SwitchKeyNonNeutral;
                soundManager.AddFile("SwitchKeyNonNeutral", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();
            }
            if (signals.Count > 0) {
                stream = signals[0].PressSound;
                soundManager.AddFile("SignalPress", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();

                stream = signals[0].PullSound;
                soundManager.AddFile("SignalPull", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();

                stream = signals[0].TurnedDownSound;
                soundManager.AddFile("SignalTurnedDown", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();

                stream = signals[0].TurnedMiddleSound;
                soundManager.AddFile("SignalTurnedMiddle", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();

                stream = signals[0].TurnedUpSound;
                soundManager.AddFile("SignalTurnedUp", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();
            }
            if (endbuttons.Count > 0) {
                stream = endbuttons[0].PressSound;
                soundManager.AddFile("EndButtonPressed", ForDeletion(TempFile.WriteFile(stream)));
                stream.Dispose();
            }

            {
                // These four come straight from rmSystem through soundTree names.
                object[] a ={ "Sound", "SectionButton" };
                stream = rmSystem.GetStream(soundTree.GetString(a));
                soundManager.AddFile("masterButton", ForDeletion(TempFile.WriteFile(stream)));
            }
            {
                object[] a ={ "Sound", "AnnounceButton" };
                stream = rmSystem.GetStream(soundTree.GetString(a));
                soundManager.AddFile("AnnounceButton", ForDeletion(TempFile.WriteFile(stream)));
            }
            {
                object[] a ={"Sound", "Call" };
                stream = rmSystem.GetStream(soundTree.GetString(a));
                soundManager.AddFile("Call", ForDeletion(TempFile.WriteFile(stream)));
            }
            {
                object[] a ={"Sound", "Ring"};
                stream = rmSystem.GetStream(soundTree.GetString(a));
                soundManager.AddFile("Ring", ForDeletion(TempFile.WriteFile(stream)));
            }
        }
        #endregion

        #region Link Network Elements
        /// <summary>
        /// Resolves each track's linksToSwitches names to switches and links both ways; an unknown
        /// name gives null, and setting LinkedTrack on it then throws.
        /// </summary>
        private void LinkSwitchesToTracks() {
            foreach (Track t in tracks) {
                if (t.linksToSwitches != null) {
                    foreach (string linkStr in t.linksToSwitches) {
                        Switch sw = SwitchByName(linkStr);
                        t.AddLinkedSwitch(sw);
                        sw.LinkedTrack = t;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the BLOCK_ IDs stored by CreateTracks into sections, so CreateSections must
        /// already have run.
        /// </summary>
        private void LinkTracksToSections() {
            if (debug) {
                console.Write("Linking tracks to automatic block sections...", Severity.Trivial);
            }
            // check the a.b.s.
            // if any track is linked to it
            for (int i = 0; i < tracks.Count; i++) {
                if (tracks[i].blockLeft.Length > 0) {
                    tracks[i].sectionLeft = SectionWithID(tracks[i].blockLeft);
                    // The debug line reads the found section's Description, so an unmatched ID
                    // throws here while a console is attached.
                    if (debug) {
                        console.Write("Linked track " + tracks[i].Description + " to automatic block section " + tracks[i].sectionLeft.Description + " {left}", Severity.Trivial);
                    }
                }
                if (tracks[i].blockRight.Length > 0) {
                    tracks[i].sectionRight = SectionWithID(tracks[i].blockRight);
                    if (debug) {
                        console.Write("Linked track " + tracks[i].Description + " to automatic block section " + tracks[i].sectionRight.Description + " {right}", Severity.Trivial);
                    }
                }
            }
        }
        /// <summary>
        /// Pairs coupled switches by name. Linking sets both sides, so the partner skips its own
        /// lookup later in the loop.
        /// </summary>
        private void LinkSwitchesToSwitches() {
            if (debug) {
                console.Write("Linking switches to switches...", Severity.Trivial);
            }
            for (int i = 0; i < switches.Count; i++) {
                if (switches[i].CoupledWith == null) {
                    switches[i].CoupledWith = Linking.SwitchWithName(switches, switches[i].CoupledString);
                    if (switches[i].CoupledWith != null) {
                        switches[i].CoupledWith.CoupledWith = switches[i];
                    }
                }
                if (switches[i].CoupledWith == null) {
                    if (debug) {
                        console.Write("Switch " + switches[i].Description + " is not coupled.", Severity.Normal);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each send button's link names with the matching keys and marks those keys.
        /// Every key whose description matches is added; the found flag only drives the debug
        /// warning.
        /// </summary>
        private void LinkSendButtonsToSwitchKeys() {
            if (debug) { console.Write("Linking send buttons to switchkeys", Severity.Trivial); }
            foreach (SendButton sb in sendbuttons) {
                List<SwitchKey> keys = new List<SwitchKey>();
                foreach (string linkString in sb.switchKeyLinks) {
                    bool found = false;
                    if (debug) { found = false; }
                    foreach (SwitchKey sk in switchKeys) {
                        if (sk.Description == linkString) {
                            keys.Add(sk);
                            sk.HasSendButton = true;
                            if (debug) { found = true; }
                        }
                    }
                    if (debug) {
                        if (!found) {
                            console.Write("Could not link SendButton located at " + sb.Location.X.ToString() + "," + sb.Location.Y.ToString(), Severity.Critical);
                        }
                    }
                }
                sb.switchKeys = keys.ToArray();
            }
        }
        /// <summary>
        /// Resolves each key's switch by name; an unresolved key keeps a null switch and is logged
        /// only in debug.
        /// </summary>
        private void LinkSwitchKeysToSwitches() {
            if (debug && (console != null)) { console.Write("Linking switchkeys to switches...", Severity.Trivial); }
            foreach (SwitchKey sk in switchKeys) {
                sk.LinkedSwitch = Linking.SwitchWithName(switches, sk.LinkedSwitchName);
                if (sk.LinkedSwitch == null) {
                    if (debug) {
                        console.Write("Switchkey " + sk.Description + " is unlinked.", Severity.Critical);
                    }
                }
            }
        }
        /// <summary>
        /// Creates and shows the communications form, loading neighbour, signal, track and block
        /// names from the lists built earlier.
        /// </summary>
        private void LoadCommPanel() {
            commForm = new CommunicationsForm(rmSystem, this, parent);
            commForm.LoadNeighbours(FindNeighbours());
            commForm.LoadSignals(FindSignals());
            commForm.LoadTracks(FindTracks());
            commForm.LoadBlocks(FindBlocks());
            commForm.LoadCall();
            commForm.Show();
        }

        /// <summary>
        /// Loads greasing tours from XML with the SwitchGreasing preference and schedules them from
        /// the current timer time.
        /// </summary>
        private void LoadGreasing() {
            XmlDataDocument xmlD = new XmlDataDocument();
            string greasingString = rmPanel.GetString("greasingTours");
            xmlD.LoadXml(greasingString);
            greasing = new GamePlay.Greasing(this, (int)prefs.PropertyValues["SwitchGreasing"].PropertyValue);
            greasing.Load(xmlD);
            greasing.greasingUpdated += new GamePlay.GreasingUpdated(greasing_greasingUpdated);
            greasing.ScheduleGreasing(timer.Now);
        }

        /// <summary>
        /// Creates the engineering works with the given probability and runs a first update right
        /// away.
        /// </summary>
        private void LoadEngineeringWorks(int probability) {
            works = new GamePlay.EngineeringWorks(probability, this);
            works.engineeringWorksUpdated += new GamePlay.EngineeringWorksUpdated(works_engineeringWorksUpdated);
            works.Update();
        }

        private void works_engineeringWorksUpdated(GamePlay.EngineeringWorkItem item) {
            if (workAdded != null) {
                workAdded(item);
            }
        }

        private void greasing_greasingUpdated(GamePlay.Greasing sender) {
            if (greasingAdded != null) {
                greasingAdded(sender);
            }
        }

        /// <summary>
        /// Short descriptions of all sections, in list order.
        /// </summary>
        private List<string> FindBlocks() {
            List<string> candidates = new List<string>();
            foreach (Section section in sections) {
                candidates.Add(section.ShortDescription);
            }
            return candidates;
        }

        /// <summary>
        /// Neighbour names taken from SPAWN tracks, title-cased and without duplicates.
        /// </summary>
        private List<string> FindNeighbours() {
            List<string> candidates = new List<string>();
            foreach (Track item in tracks) {
                if (item.Description.StartsWith("SPAWN")) {
                    string name = NeighbourName(item.Description);
                    if (!candidates.Contains(StringHelper.TitleCase(name)))
                        candidates.Add(StringHelper.TitleCase(name));
                }
            }
            return candidates;
        }
        /// <summary>
        /// Returns the text between the first and the last underscore: SPAWN_NORTH_2 gives NORTH.
        /// With fewer than two underscores the length becomes negative and Substring throws.
        /// </summary>
        public string NeighbourName(string name) {
            int start = name.IndexOf("_") + 1;
            int end = name.LastIndexOf("_");
            return name.Substring(start, end - start);
        }
        /// <summary>
        /// Signals with a negative X or Y coordinate are left out.
        /// </summary>
        private List<string> FindSignals() {
            List<string> candidates = new List<string>();
            foreach (Signal item in signals) {
                Point p = item.Location;
                if (p.X > -1) {
                    if (item.Location.Y > -1) {
                        candidates.Add(item.Description);
                    }
                }
            }
            return candidates;
        }
        /// <summary>
        /// Boundary tracks that are not block sections and are linked to no section on either side,
        /// by friendly name.
        /// </summary>
        private List<string> FindTracks() {
            List<string> candidates = new List<string>();
            foreach (Track item in tracks) {
                if (!item.IsBlockSection)
                    if (item.TrackType == Track.Type.Boundary)
                        if (item.sectionLeft == null) {
                            if (item.sectionRight == null) {
                                candidates.Add(item.FriendlyName);
                            }
                        }
            }
            return candidates;
        }
        #endregion

        #region Load from files and mould into UI elements
        #region Load
        /// <summary>
        /// Loads the UI elements from the resources
        /// </summary>
        /// <param name="fast">unused</param>
        public void Load(bool fast) {
            // Builds the whole panel in a fixed order; each step reports progress as steps done
            // over 33, and with a console attached it logs each step's duration. Later steps
            // resolve names against lists built by earlier ones, so reordering can leave lookups
            // returning null.
            double Steps = 33;
            double currentStep = 0;
            HiPerfTimer h = new HiPerfTimer();
            double totalTime = 0;
            if (debug) {
                console.Write("Measuring function duration...", Severity.Normal);
                h.Start();
            }
            // The hit-point table must exist before any Create method adds rectangles.
            hitpoints = new HitPointHT();
            CreatePanel(parent);
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreatePanel() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Trees come before every Create method, which sizes hit rectangles from sprites.
            CreateTrees();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateTrees() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            CreateSwitchKeys();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateSwitchKeys() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // InitSwitchKeys draws onto the panel, so CreatePanel must already have created it.
            InitSwitchKeys();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("InitSwitchKeys() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            CreateSwitches();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateSwitches() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            InitSwitches();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("InitSwitches() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Both switch keys and switches must exist before the keys are linked.
            LinkSwitchKeysToSwitches();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkSwitchKeysToSwitches() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LinkSwitchesToSwitches();
            // Saved states are applied after coupling and before the signals exist.
            RestoreSavedStates();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkSwitchesToSwitches() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Signals precede tracks, because CreateTracks resolves signal names.
            CreateSignals();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateSignals() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            CreateEndButtons();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateEndButtons() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            CreateSendButtons();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateSendButtons() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Needs both the send buttons and the switch keys.
            LinkSendButtonsToSwitchKeys();

            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkSendButtonsToSwitchKeys() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Tracks must exist before permissive tracks, mirrors, platforms, sections and
            // announce buttons are linked to them.
            CreateTracks();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateTracks() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LinkPermissiveTracksToSignals();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkPermissiveTracksToSignals() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            CreateMirrors();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateMirrors() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Sounds come from the first switch, key, signal and end button, so those lists must
            // already be built.
            InitSounds();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("InitSounds() :" + h.Duration.ToString() + " ms", Severity.Normal);
            }
            // From here on the handlers play sounds.
            sounds = true;

            LoadFlanking();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadFlanking() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            LoadRoutes();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadRoutes() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            // consistList must exist before LoadTimeTable loads consist physics into it.
            CreateConsistList();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateConsistList() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LoadPlatforms();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadPlatforms() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            CreateSections();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateSections() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Sections were just built, so the stored BLOCK_ IDs can be resolved.
            LinkTracksToSections();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkTracksToSections() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LinkSwitchesToTracks();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkSwitchesToTracks() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LoadAndLinkGroups();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadAndLinkGroups() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            // Triggers are linked now that every signal exists.
            LinkHeavyFreightSigns();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LinkHeavyFreightSigns() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            LoadTimeTable();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadTimeTable() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // Announce buttons need the tracks and signals.
            CreateAnnounceButtons();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("CreateAnnounceButtons() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // The comm form lists neighbours, signals, tracks and sections, all built above.
            LoadCommPanel();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadCommPanel() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            // Catenary groups expand Block entries through SectionWithID, so sections must exist.
            LoadAndLinkCatenaryGroups();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadAndLinkCatenaryGroups() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }

            // The EngineeringWorks preference is the probability passed in.
            LoadEngineeringWorks((int)prefs.PropertyValues["EngineeringWorks"].PropertyValue);
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadEngineeringWorks() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            LoadGreasing();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadGreasing() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            LoadCatenarySystem();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadCatenarySystem() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            LoadStaffNames();
            UpdateLoadValue(currentStep++ / Steps);
            if (debug) {
                h.Stop();
                totalTime += h.Duration;
                console.Write("LoadPlatforms() :" + h.Duration.ToString() + " ms", Severity.Normal);
                h.Start();
            }
            if (debug) {
                h.Stop();
                console.Write("_________________", Severity.Normal);
                console.Write("", Severity.Normal);

                console.Write("Loading duration: " + totalTime.ToString() + " ms", Severity.Normal);
            }
            // Subscribed only at the end of Load, so trackOccupationChanged hears only changes
            // made after loading.
            foreach (Track t in tracks) {
                t.onOccupationChange += new OnTrackOccupationChange(track_onOccupationChange);
            }

            if (debug) {
                Console.Write("Using language: " + Loc.Language, Severity.Trivial);
            }
        }
        private void LoadCatenarySystem() {
            catenarySystem = new Infrastructure.CatenarySystem(this, rmSystem, rmPanel);
        }

        private void track_onOccupationChange(Track track) {
            if (trackOccupationChanged != null) {
                trackOccupationChanged(track);
            }
        }

        /// <summary>
        /// Loads routes, checks routes, and gathers deviant flanks
        /// </summary>
        public void LoadRoutes() {
            // Loads routes from the routes string resource; a missing resource shows an error and
            // leaves routeList without loaded routes.
            routeList = new RouteList(this);
            activeRoutes = new List<Route>();
            DebugLoading = false;

            string routesStr = (string)rmPanel.GetObject("routes");
            if (routesStr != null) {
                routeList.LoadRoutes(routesStr);
            } else {
                MessageBox.Show("Route list not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Builds visibility groups from XML; each Group has a default visibility and Track and
        /// Block children added by name.
        /// </summary>
        public void LoadAndLinkGroups() {
            visibilityGroups = new List<VisibilityGroup>();
            XmlDocument xmlD = new XmlDocument();
            string groupString = rmPanel.GetString("visibilitygroups");
            xmlD.LoadXml(groupString);
            XmlNodeList allGroups = xmlD.GetElementsByTagName("Group");
            foreach (XmlNode x_Group in allGroups) {
                string description = x_Group.Attributes["description"].Value;
                string name = x_Group.Attributes["name"].Value;
                double defaultVis = Convert.ToDouble(x_Group.Attributes["defaultVisibility"].Value);
                VisibilityGroup vg = new VisibilityGroup(name, description, defaultVis);
                vg.Simulation = this;
                foreach (XmlNode child in x_Group.ChildNodes) {
                    if (child.Name == "Track") {
                        vg.AddTrack(child.Attributes["name"].Value);
                    }
                    if (child.Name == "Block") {
                        vg.AddBlock(child.Attributes["name"].Value);
                    }
                }
                visibilityGroups.Add(vg);
            }
        }
        /// <summary>
        /// Builds catenary groups and then super groups from one XML resource. A Block child adds
        /// every track of the section with that ID, so an unknown ID throws here; super groups
        /// refer to member groups by name.
        /// </summary>
        public void LoadAndLinkCatenaryGroups() {
            catenaryGroups = new List<CatenaryGroup>();
            catenarySuperGroups = new List<CatenarySuperGroup>();
            XmlDocument xmlD = new XmlDocument();
            string groupString = rmPanel.GetString("catenaryGroups");
            xmlD.LoadXml(groupString);
            XmlNodeList allGroups = xmlD.GetElementsByTagName("Group");
            foreach (XmlNode x_Group in allGroups) {
                string description = x_Group.Attributes["description"].Value;
                string name = x_Group.Attributes["name"].Value;
                CatenaryGroup cg = new CatenaryGroup(name, description);
                cg.Simulation = this;
                foreach (XmlNode child in x_Group.ChildNodes) {
                    if (child.Name == "Track") {
                        cg.AddTrack(child.Attributes["name"].Value);
                    }
                    if (child.Name == "Block") {
                        Section sectionWithChild = SectionWithID(child.Attributes["name"].Value);
                        foreach (Track t in sectionWithChild.Tracks) {
                            cg.AddTrack(t.Description);
                        }
                    }
                }
                catenaryGroups.Add(cg);
            }
            {
                XmlNodeList allSuperGroups = xmlD.GetElementsByTagName("SuperGroup");
                foreach (XmlNode x_superGroup in allSuperGroups) {
                    string description = x_superGroup.Attributes["description"].Value;
                    string name = x_superGroup.Attributes["name"].Value;
                    CatenarySuperGroup cg = new CatenarySuperGroup(name, description);
                    cg.Simulation = this;
                    foreach (XmlNode child in x_superGroup.ChildNodes) {
                        if (child.Name == "MemberGroup") {
                            cg.AddGroup(child.Attributes["name"].Value);
                        }
                    }
                    catenarySuperGroups.Add(cg);
                }
            }
        }

        /// <summary>
        /// Loads flanking from the embedded default value
        /// </summary>
        public void LoadFlanking() {
            // Loads flanks from the flanks resource, or shows an error when it is missing.
            flankList = new FlankList(this);
            DebugLoading = false;

            string flanksStr = (string)rmPanel.GetObject("flanks");
            if (flanksStr != null) {
                flankList.Load(flanksStr);
            } else {
                MessageBox.Show("Flanking Protections not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Loads flanking from a file
        /// </summary>
        public void LoadFlanking(String Filename) {
            flankList = new FlankList(this);
            flankList.Load(Filename, this);
        }
        public void CreateConsistList() {
            consistList = new ConsistList(this);
        }
        #endregion
        private void BeforeDeserialize() {
        }
        #endregion

        #region Freeing
        /// <summary>
        /// Unloads the panel -- let this function do all cleanup such as disposing of media, removing temporary files, etc.
        /// </summary>
        public void Unload() {
            // Pausing first stops ticks from drawing during teardown.
            timer.Pause();
            // The switch events are static, so a later simulation would otherwise still call this
            // one's handlers, which draw on its disposed panel.
            Switch.stateChange -= new SwitchStateChange(switch_stateChange);
            Switch.commandedStateChange -= new SwitchStateChange(switch_commandedStateChange);
            Switch.stateChangeRealLife -= new SwitchStateRealLifeChange(switch_stateChangeRealLife);
            // The sound manager is disposed before the temporary sound files it was given are
            // deleted below.
            soundManager.Dispose();
            // Each dispose is wrapped so one failure does not stop the rest of the cleanup.
            foreach (Bitmap b in SwitchKey.bmps) {
                try { b.Dispose(); } catch (Exception) { }
            }
            try {
                panel.Dispose();
            } catch (Exception) {
            }
            try { commForm.panel.Dispose(); } catch (Exception) { }
            try { commForm.clock.Dispose(); } catch (Exception) { }
            try { commForm.digiClock.Dispose(); } catch (Exception) { }
            try { commForm.Dispose(); } catch (Exception) { }
            if (debug) { console.Cleanup(); }
            // Deletes every recorded temporary file, ignoring failures.
            foreach (string path in toDelete) {
                try {
                    File.Delete(path);
                } catch (Exception) { }
            }
        }
        #endregion

        #region Panel drawing

        #region Draw
        #region Fast Draw
        /// <summary>
        /// Draws the element indicated by <code>params_</code> to the coordinate determined by <code>location</code> using the tree in <code>tree</code>. Properly invalidates the panel
        /// </summary>
        /// <param name="params_"></param>
        /// <param name="location"></param>
        /// <param name="tree"></param>
        public void FastDraw(object[] params_, Point location, XMLTree tree) {
            // Same as Draw: paints without invalidating, then invalidates the whole canvas unless
            // the panel is locked.
            DrawUnsafe(params_, location, tree);
            if (!lockedPanel) {
                panel.canvas.Invalidate();
            }
        }
        #endregion
        #region Normal Draw
        /// <summary>
        /// Draws the element indicated by <code>params_</code> to the <code>location</code> using the tree in <code>tree</code>. Properly invalidates the panel
        /// </summary>
        /// <param name="params_"></param>
        /// <param name="location"></param>
        /// <param name="tree"></param>
        public void Draw(object[] params_, Point location, XMLTree tree) {
            DrawUnsafe(params_, location, tree);
            if (!lockedPanel) {
                panel.canvas.Invalidate();
            }
        }
        #endregion
        #region Unsafe Draw
        /// <summary>
        /// Draws the element indicated by <code>params_</code> to <code>location</code> and in <code>tree</code>, but DOES NOT invalidate the canvas.
        /// </summary>
        /// <param name="params_"></param>
        /// <param name="location"></param>
        /// <param name="tree"></param>
        public void DrawUnsafe(object[] params_, Point location, XMLTree tree) {
            // Looks up the resource name, copies the full sprite onto the canvas bitmap at
            // location and disposes the loaded copy; the caller is responsible for invalidating.
            Bitmap map = rmSystem.GetObject(tree.GetString(params_)) as Bitmap;
            Rectangle sourceRect = new Rectangle(new Point(0, 0), map.Size);
            Rectangle destRect = new Rectangle(location, map.Size);
            Bitmap dest = (Bitmap)panel.canvas.Image;
            Operations.StraightCopy(map, sourceRect, dest, destRect);
            map.Dispose();
        }
        #endregion
        #region Drawing with erase
        /// <summary>
        /// Draws the element indicated by <code>params_</code>, but first erasing any pixel in the underlying panel that would otherwise remain (e.g. sections with multiple lights). 
        /// Also ensures that the element drawn is not transparent and therefore only sees the erased background color when drawn.
        /// </summary>
        /// <param name="params_"></param>
        /// <param name="location"></param>
        /// <param name="tree"></param>
        public void DrawWithErase(object[] params_, Point location, XMLTree tree) {
            // Restores the background under the sprite's rectangle, then copies the sprite over it
            // and invalidates just that rectangle. Elements with a negative X are not painted,
            // though their rectangle is still invalidated.
            Bitmap background = rmPanel.GetObject("background") as Bitmap;
            Bitmap toDraw = rmSystem.GetObject(tree.GetString(params_)) as Bitmap;
            Rectangle EraseSource = new Rectangle(new Point(0, 0), toDraw.Size);
            Rectangle EraseDest = new Rectangle(location, toDraw.Size);
            if (EraseDest.Location.X >= 0) {
                Operations.StraightCopy(background, EraseDest, (Bitmap)(panel.canvas.Image), EraseDest);
                Operations.StraightCopy(toDraw, EraseSource, (Bitmap)panel.canvas.Image, EraseDest);
            }
            if (!lockedPanel) {
                panel.canvas.Invalidate(EraseDest);
            }
            background.Dispose();
            toDraw.Dispose();
        }
        #endregion
        /// <summary>
        /// Copies the background into rect; a negative X skips the copy but the rectangle is still
        /// invalidated.
        /// </summary>
        public void Erase(Rectangle rect) {
            Bitmap background = rmPanel.GetObject("background") as Bitmap;
            Rectangle EraseDest = rect;
            if (EraseDest.Location.X >= 0) {
                Operations.StraightCopy(background, EraseDest, (Bitmap)(panel.canvas.Image), EraseDest);
            }
            if (!lockedPanel) {
                panel.canvas.Invalidate(rect);
            }
            background.Dispose();
        }
        public void DrawRect(Bitmap destBitmap, Rectangle destRect, uint argb) {
            Operations.Rectangle(destBitmap, destRect, argb);
        }
        #endregion

        #region misc.
        #region locks

        /// <summary>
        /// Let outside code batch draws: the draw methods skip invalidation while locked, so the
        /// canvas is not repainted until something invalidates it after UnlockPanel.
        /// </summary>
        public void LockPanel() {
            lockedPanel = true;
        }
        public void UnlockPanel() {
            lockedPanel = false;
        }
        #endregion
        #region Find functions

        #region find stuff by name or number
        /// <summary>
        /// Linear search returning the first match, or null; a negative number returns null at
        /// once.
        /// </summary>
        public Signal SignalByNumber(int number) {
            Signal foundSignal = null;
            if (number >= 0) {
                foreach (Signal signal in signals) {
                    if (signal.Number == number) {
                        foundSignal = signal;
                        break;
                    }
                }
            }
            return foundSignal;
        }
        /// <summary>
        /// An empty name returns null at once, so an empty CSV field resolves to no signal.
        /// </summary>
        public Signal SignalByName(string name) {
            Signal foundSignal = null;
            if (name.Length > 0) {
                foreach (Signal signal in signals) {
                    if (signal.Description == name) {
                        foundSignal = signal;
                        break;
                    }
                }
            }
            return foundSignal;
        }
        public EndButton EndButtonByNumber(int number) {
            EndButton foundEndButton = null;
            foreach (EndButton endbutton in endbuttons) {
                if (endbutton.Number == number) {
                    foundEndButton = endbutton;
                    break;
                }
            }
            return foundEndButton;
        }
        public Switch SwitchByNumber(int number) {
            Switch foundSwitch = null;
            foreach (Switch _switch in switches) {
                if (_switch.Number == number) {
                    foundSwitch = _switch;
                    break;
                }
            }
            return foundSwitch;
        }
        public Switch SwitchByName(string name) {
            Switch foundSwitch = null;
            foreach (Switch _switch in switches) {
                if (_switch.Description == name) {
                    foundSwitch = _switch;
                    break;
                }
            }
            return foundSwitch;
        }
        public Section SectionWithDescription(string description) {
            Section foundSection = null;
            foreach (Section section in sections) {
                if (section.Description == description) {
                    foundSection = section;
                    break;
                }
            }
            return foundSection;
        }
        /// <summary>
        /// Matches sections by their string ID; null when none matches.
        /// </summary>
        public Section SectionWithID(string id) {
            Section foundSection = null;
            foreach (Section section in sections) {
                if (section.ID == id) {
                    foundSection = section;
                    break;
                }
            }
            return foundSection;
        }

        /// <summary>
        /// Find a track containing this signal
        /// </summary>
        /// <param name="signal"></param>
        /// <returns></returns>
        public Track TrackOfSignal(Signal signal) {
            // First track with this signal on either side, or null.
            Track foundTrack = null;
            foreach (Track track in tracks) {
                if (track.LeftSignal == signal || track.RightSignal == signal) {
                    foundTrack = track;
                    break;
                }
            }
            return foundTrack;
        }

        /// <summary>
        /// Returns null for an unknown description; a null key makes Hashtable throw.
        /// </summary>
        public Track TrackByDescription(string desc) {
            return (Track)trackHashed[desc];
        }
        #endregion

        #region misc maintenance functions
        /// <summary>
        /// Both helpers keep the list free of duplicates and ignore signals that are already in or
        /// out.
        /// </summary>
        private void AddToActiveSignals(Signal signal) {
            if (!activeSignals.Contains(signal)) {
                activeSignals.Add(signal);
            }
        }

        private void RemoveFromActiveSignals(Signal signal) {
            if (activeSignals.Contains(signal)) {
                activeSignals.Remove(signal);
            }
        }
        #endregion

        #region find flank instance from string
        /// <summary>
        /// Finds a <seealso cref="Flank"/> using the objects string expression. 
        /// Loops through the dictionary until a flank instance which hashes to the expression is found.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="flankData"></param>
        /// <returns></returns>
        public static Flank FlankWithString(string str, Dictionary<Track, List<Flank>> flankData) {
            // Compares str with each flank's ToString and returns the first match across all
            // tracks, or null.
            Flank flank = null;
            foreach (KeyValuePair<Track, List<Flank>> trFlData in flankData) {
                foreach (Flank entry in trFlData.Value) {
                    if (str == entry.ToString()) {
                        flank = entry;
                        break;
                    }
                }
                if (flank != null) {
                    break;
                }
            }
            return flank;
        }
        #endregion

        /// <summary>
        /// returns true if this signal should be ignored for flanking (this route may be altered to)
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="track"></param>
        /// <returns></returns>
        public bool OutOfSequence(Signal signal, Track track) {
            // Looks at routes that start at the signal and are its attached route, and at consists
            // running on those routes. It returns false only when such a consist's Head is the
            // given track, and true when there is no such consist at all or none is at that track.
            bool b = true;
            bool foundTrain = false;
            foreach (Route r in routeList) {                                            // run through all routes
                if (r.StartSignal == signal) {                                           // which start at the signal that is being pressed
                    if (r == r.StartSignal.AttachedRoute) {                                // and which are activated
                        foreach (Consist c in consistList) {                            // search through active consists
                            if (c.ConsistRoute == r) {                                  // and find the one that has the route in concern
                                foundTrain = true;                                      // set that a train is found in the route, in case no target track is defined for signal
                                if (c.Head == track) {                                  // if the targettrack of the found train is equal to the track in concern
                                    b = false;                                          // this signal should not be ignored
                                    break;                                              // no need in checking further
                                }
                            }
                        }
                    }
                    if (!b) {                                                           // why iterate further, this signal should be considered
                        break;
                    }
                }
            }
            if (!foundTrain) {                                                          // if no train is found, there sure is a problem...
                return true;
            }
            return b;                                                                   // return the result
        }
        #endregion



        #region ISerialization interface methods
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            // Each list is written as a count plus one entry per index, named Track0, Track1 and
            // so on.
            info.AddValue("TimerSpeed", timer.SpeedMultiplier);
            info.AddValue("TimerDateTime", timer.Now);
            info.AddValue("TrackNum", tracks.Count);
            for (int i = 0; i < tracks.Count; i++) {
                info.AddValue("Track" + i, tracks[i]);
            }
            info.AddValue("SwitchNum", switches.Count);
            for (int i = 0; i < switches.Count; i++) {
                info.AddValue("Switch" + i, switches[i]);
            }
            info.AddValue("SwitchKeyNum", switchKeys.Count);
            for (int i = 0; i < switchKeys.Count; i++) {
                info.AddValue("SwitchKey" + i, switchKeys[i]);
            }
        }
        /// <summary>
        /// The deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Sim(SerializationInfo info, StreamingContext context) {
            // The resource managers and parent come from the statics because a deserialization
            // constructor gets only the serialization info.
            if (rmPanel_static != null) {
                rmPanel = rmPanel_static;
            }
            if (rmSystem_static != null) {
                rmSystem = rmSystem_static;
            }
            if (parent_static != null) {
                parent = parent_static;
            }
            delayedDelegates = new List<DelayedDelegate>();

            // The clock resumes at the saved time and speed.
            timer = new SimTimer(info.GetDateTime("TimerDateTime"), 100, info.GetDouble("TimerSpeed"));
            timer.OnTick += new SimTimerTick(timer_OnTick);
            timer.onTimeChange += new TimeChange(timer_onTimeChange);

            toDelete = new List<string>();
            salary = new Salary(this);
            // Only the switches and switch keys are taken from the save; Load builds everything
            // else from the resources as for a new simulation and then puts their states back.
            savedSwitchKeys = new List<SwitchKey>();
            for (int i = 0; i < info.GetInt32("SwitchKeyNum"); i++) {
                savedSwitchKeys.Add((SwitchKey)info.GetValue("SwitchKey" + i, typeof(SwitchKey)));
            }
            savedSwitches = new List<Switch>();
            for (int i = 0; i < info.GetInt32("SwitchNum"); i++) {
                savedSwitches.Add((Switch)info.GetValue("Switch" + i, typeof(Switch)));
            }
        }

        private List<SwitchKey> savedSwitchKeys;
        private List<Switch> savedSwitches;

        /// <summary>
        /// For a loaded game, puts the saved positions, commands and locks of the switches and the
        /// saved key positions on the ones just built, and draws them. A new game has none.
        /// </summary>
        private void RestoreSavedStates() {
            // A new game never sets savedSwitches, so nothing is restored.
            if (savedSwitches == null) {
                return;
            }
            foreach (Switch saved in savedSwitches) {
                // Saved switches are matched by Number and keys by Description; a saved element
                // with no match gives null from Find, and the next call throws.
                Switch sw = switches.Find(s => s.Number == saved.Number);
                sw.Restore(saved);
                object[] obj ={"Switch", new Int((int)sw.Type), sw.SwitchState.ToString(), sw.LockedString};
                FastDraw(obj, sw.Location, switchTree);
            }
            // The switches already hold the keys' commands, so setting the keys moves nothing.
            foreach (SwitchKey saved in savedSwitchKeys) {
                SwitchKey sk = switchKeys.Find(k => k.Description == saved.Description);
                sk.Events = false;
                sk.State = saved.State;
                sk.Events = true;
                object[] obj ={"SwitchKey", sk.State.ToString(), sk.Danger ? "Danger" : "NoDanger"};
                FastDraw(obj, sk.Location, switchKeyTree);
            }
        }

        /// <summary>
        /// True when some unoccupied SPAWN track shares the neighbour name; that track may be the
        /// given one.
        /// </summary>
        internal bool AlternativeExists(Track track) {
            bool b = false;
            foreach (Track t in tracks) {
                if (t.Description.StartsWith("SPAWN") && NeighbourName(t.Description) == NeighbourName(track.Description) && t.Occupied == false) {
                    b = true;
                    break;
                }
            }
            return b;

        }
        /// <summary>
        /// Like AlternativeExists, but skips tracks in exclude. When every matching candidate met
        /// was excluded, the caller's list is cleared and the search repeats without exclusions.
        /// Example: two free tracks both in a two-entry exclude give excludeCount 2, so the list is
        /// emptied and the first one is found.
        /// </summary>
        internal bool AlternativeExists(Track track, List<Track> exclude) {
            bool b = false;
            // iterate through all possibilities
            int excludeCount = 0;
            RunAltCheck(track, exclude, ref excludeCount, ref b);

            if (excludeCount == exclude.Count && exclude.Count > 0) {
                exclude.Clear();
                RunAltCheck(track, exclude, ref excludeCount, ref b);
            }
            return b;

        }

        /// <summary>
        /// Counts excluded candidates until the first free one that is not excluded; found is only
        /// ever set to true.
        /// </summary>
        private void RunAltCheck(Track track, List<Track> exclude, ref int excludeCount, ref bool found) {
            foreach (Track t in tracks) {
                if (t.Description.StartsWith("SPAWN") && NeighbourName(t.Description) == NeighbourName(track.Description) && t.Occupied == false) {
                    if (!exclude.Contains(t)) {
                        found = true;
                        break;
                    } else {
                        excludeCount++;                // exclude is checked -- no alternative
                    }
                }
            }
        }

        /// <summary>
        /// First unoccupied SPAWN track with the same neighbour name, possibly the given track
        /// itself; null when none.
        /// </summary>
        internal Track Alternative(Track track) {
            Track foundTrack = null;
            foreach (Track t in tracks) {
                if (t.Description.StartsWith("SPAWN") && NeighbourName(t.Description) == NeighbourName(track.Description) && t.Occupied == false) {
                    foundTrack = t;
                    break;
                }
            }
            return foundTrack;
        }
        /// <summary>
        /// First same-neighbour SPAWN track that is neither the given track nor in list, occupied
        /// or not; falls back to the given track.
        /// </summary>
        internal Track Alternative(Track track, List<Track> list) {
            Track foundTrack = null;
            foreach (Track t in tracks) {
                if (t.Description.StartsWith("SPAWN") && NeighbourName(t.Description) == NeighbourName(track.Description)) {
                    if (list.Count == 0) {
                        if (track == t) {
                            continue;
                        } else {
                            foundTrack = t;
                            break;
                        }
                    } else {
                        if (!list.Contains(t)) {
                            if (track != t) {
                                foundTrack = t;
                                break;
                            }
                        }
                    }
                }
            }
            if (foundTrack == null) {
                foundTrack = track;
            }
            return foundTrack;
        }

        /// <summary>
        /// Draws from the caller's generator, not RandomProvider.
        /// </summary>
        internal Track GetRandomBoundaryTrack(Random rand) {
            Track foundTrack = null;
            int errors = 0;
            do {
                // Same exclusive bound: the last track is never chosen. After 100 non-Boundary picks
                // this gives up and returns null.
                Track t = tracks[rand.Next(0, tracks.Count - 1)];
                if (t.TrackType == Track.Type.Boundary) {
                    foundTrack = t;
                }
                errors++;
            } while (foundTrack == null && errors < 100);
            return foundTrack;
        }

        /// <summary>
        /// Compares the switch by reference against each entry's obj.
        /// </summary>
        internal bool ContainsDelayedSwitch(Switch p) {
            bool contains = false;
            for (int i = 0; i < delayedDelegates.Count; i++) {
                if (p == delayedDelegates[i].obj) {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// Removes every entry for the switch; the index advances only past kept entries.
        /// </summary>
        internal void RemoveDelayedSwitch(Switch p) {
            int i = 0;
            while (i < delayedDelegates.Count) {
                if (p == delayedDelegates[i].obj) {
                    delayedDelegates.RemoveAt(i);
                } else {
                    i++;
                }
            }
        }

        /// <summary>
        /// Gives the name a phone call uses for a track: a block section's short description; for
        /// Boundary the left signal, else the right signal, else the friendly name; for Interior
        /// the nearest signal; for SpawnPoint the right section, else the left. Other cases give an
        /// empty string.
        /// </summary>
        internal string TranslateTrackToPhone(Track Site) {
            string translated = "";
            if (Site.IsBlockSection) {
                translated = Site.BlockSection.ShortDescription;
            } else {
                if (Site.TrackType == Track.Type.Boundary) {
                    if (Site.LeftSignal != null) {
                        translated = Site.LeftSignal.Description;
                    } else if (Site.RightSignal != null) {
                        translated = Site.RightSignal.Description;
                    } else {
                        // A track without signals, such as points, is phoned at its own track key.
                        translated = Site.FriendlyName;
                    }
                }
                if (Site.TrackType == Track.Type.Interior) {
                    translated = Site.NearestSignal;
                }
                if (Site.TrackType == Track.Type.SpawnPoint) {
                    if (Site.sectionRight != null) {
                        translated = Site.sectionRight.ShortDescription;
                    } else if (Site.sectionLeft != null) {
                        translated = Site.sectionLeft.ShortDescription;
                    }
                }
            }
            return translated;
        }

        /// <summary>
        /// Empty when the switch has no linked track.
        /// </summary>
        internal string TranslateSwitchToPhone(Switch Site) {
            string translated = "";
            if (Site.LinkedTrack != null) {
                translated = Site.LinkedTrack.FriendlyName;
            }
            return translated;
        }

        internal void TrainMoved(Consist train) {
            if (onConsistSpeedChange != null) {
                onConsistSpeedChange(train);
            }
        }

        /// <summary>
        /// Pauses, shows a modal critical window centred on the panel's screen, then raises
        /// endSimulation; the timer stays paused.
        /// </summary>
        internal void EndSevere(string title, string button, string message) {
            timer.Pause();
            MajorFeedback.FeedbackWindow fb = new MajorFeedback.FeedbackWindow(title, button, message, MajorFeedback.FeedbackType.Critical);
            fb.TopMost = true;
            fb.StartPosition = FormStartPosition.Manual;
            Screen s = Screen.FromControl(panel);
            // Centring example: a 1920-wide screen at left 0 and a 400-wide window give Left =
            // (1920 - 400) / 2 = 760.
            fb.Left = s.Bounds.Left + (s.Bounds.Width - fb.Width) / 2;
            fb.Top = s.Bounds.Top + (s.Bounds.Height - fb.Height) / 2;
            fb.ShowDialog();
            if (endSimulation != null) {
                endSimulation();
            }
        }

        /// <summary>
        /// Walks the consist dictionary through its enumerator, reading each entry's Value as a
        /// Consist.
        /// </summary>
        internal List<Consist> GetPossibleWrongLineTrains(string neighbour) {
            List<Consist> candidates = new List<Consist>();
            IDictionaryEnumerator idc = consistList.Consists.GetEnumerator();
            idc.Reset();
            Consist c = null;
            while (idc.MoveNext()) {
                c = (Consist)idc.Value;
                // A candidate is at a standstill with no emergency brake, has its last track of
                // Boundary type and is leaving towards the named neighbour.
                if (c.Speed == 0 && !c.EmergencyBrakeTriggered && c.On.Last.TrackType == Track.Type.Boundary && c.ExitFullName == neighbour) {
                    candidates.Add(c);
                }
            }
            return candidates;
        }

        internal List<Track> NeighbourTracks(string neighbour) {
            // The neighbour name is upper-cased into the prefix, so North gives SPAWN_NORTH;
            // StartsWith also matches longer descriptions with the same beginning.
            String pattern = "SPAWN_" + neighbour.ToUpper();
            List<Track> candidates = new List<Track>();
            foreach (Track t in tracks) {
                if (t.TrackType == Track.Type.SpawnPoint && t.Description.StartsWith(pattern)) {
                    candidates.Add(t);
                }
            }
            return candidates;
        }

        /// <summary>
        /// Like EndSevere but as a warning, and the timer restarts once the window closes.
        /// </summary>
        internal void EndWarning(string title, string button, string message) {
            timer.Pause();
            MajorFeedback.FeedbackWindow fb = new MajorFeedback.FeedbackWindow(title, button, message, MajorFeedback.FeedbackType.Warning);
            fb.TopMost = true;
            fb.StartPosition = FormStartPosition.Manual;
            Screen s = Screen.FromControl(panel);
            fb.Left = s.Bounds.Left + (s.Bounds.Width - fb.Width) / 2;
            fb.Top = s.Bounds.Top + (s.Bounds.Height - fb.Height) / 2;
            fb.ShowDialog();
            timer.Start();
        }
		#endregion
		#endregion
		#endregion
		#endregion
		#endregion
		#endregion
		#endregion
	}
}
