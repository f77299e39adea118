/*
 * Declares handlers for a timed consist spawn and for passing timetable items onward.
 */
using System;

using RenviRen;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace RenviRen.TimeTable
{
    public delegate void OnSpawn(Consist spawned, DateTime time);

    public delegate void OnPushToNoteForm(TimeTableItem item, TimeTableItem followingOnItem);
}
