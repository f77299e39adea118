/*
 * Declares the handler signatures raised by signals, sections, tracks and switches, plus two small
 * enums for direction and platform stop. Most handlers share the (object, EventArgs) shape of
 * EventHandler but are distinct delegate types, so an instance of one cannot be stored in an event
 * of another.
 */
using System;
using RenviRen.Vehicles;

using RenviRen.Simulation;

namespace RenviRen
{ 
    public delegate void OnNormalUp(object sender, EventArgs e);
    public delegate void OnNormalDown(object sender, EventArgs e);
    public delegate void OnNormal(object sender, EventArgs e);
    public delegate void OnPull(object sender, EventArgs e);
    public delegate void OnTurnUp(object sender, EventArgs e);
    public delegate void OnTurnUpProceed(object sender, EventArgs e);
    public delegate void OnTurnDown(object sender, EventArgs e);
    public delegate void OnTurnDownProceed(object sender, EventArgs e);
    public delegate void OnTurnNormal(object sender, EventArgs e);
    public delegate void OnProceed(object sender, EventArgs e);
    public delegate void OnStop(object sender, EventArgs e);

    public delegate void OnWarningChange(object sender, EventArgs e);
    public delegate void OnMasterButtonChange(object sender, EventArgs e);
    public delegate void OnMasterSound(object sender, EventArgs e);
    public delegate void OnActivated(object sender, EventArgs e);
    public delegate void OnPress(object sender, EventArgs e);

    /// <summary>
    /// Carries only the signal; no sender or EventArgs.
    /// </summary>
    public delegate void OnFirstTrackOccupy(Signal signal);
    /// <summary>
    /// Passes the simulation together with the signal and the track that became occupied.
    /// </summary>
    public delegate void OnNonFirstTrackOccupy(Sim simulation, Signal signal, Track track);
    
    public delegate void OnSectionOccupy(object sender,EventArgs e);
    public delegate void OnSectionDeoccupy(object sender,EventArgs e);

    public delegate void OnSectionDirectionChange(object sender, EventArgs e);
    public delegate void OnSectionDirectionLeftChange(object sender, EventArgs e);
    public delegate void OnSectionDirectionRightChange(object sender, EventArgs e);

    public delegate void OnTrackOccupy(object sender, EventArgs e);
    public delegate void OnTrackDeoccupy(object sender, EventArgs e);
    public delegate void OnTrackRoute(object sender, EventArgs e);
    public delegate void OnTrackDeRoute(object sender, EventArgs e);
    public delegate void OnTrackOccupationChange(Track track);

    public delegate void SwitchUnlock(object sender, EventArgs e);
    /// <summary>
    /// Matches Switch.DelayState, which Switch queues as a delayed call; the bool carries the
    /// sound-suppress flag captured when the change was scheduled.
    /// </summary>
    internal delegate void SwitchDelay(Switch.State state, bool Suppress);
    /// <summary>
    /// Type of the static stateChange and commandedStateChange events on Switch.
    /// </summary>
    public delegate void SwitchStateChange(object sender, SwitchStateChangeArgs e);
    /// <summary>
    /// Type of both the static and the per-instance real-life position events on Switch.
    /// </summary>
    public delegate void SwitchStateRealLifeChange(object sender, SwitchStateChangeArgs e);
    public delegate void SwitchDeoccupied(object sender,EventArgs e);
    public delegate void SwitchDeroute(object sender,EventArgs e);
    public delegate void SwitchLockChange(object sender, EventArgs e);

    /// <summary>
    /// Backed by int with Neutral = 0, Left = 1, Right = 2.
    /// </summary>
    public enum Direction : int { Neutral, Left, Right };
    /// <summary>
    /// The numbering runs the other way from Direction (Right = 0, Left = 2), so casting one enum
    /// to the other through int swaps left and right.
    /// </summary>
    public enum PreferredPlatformStop : int { Right, Middle, Left };

}
