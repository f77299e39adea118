/*
 * Shows, in a list view, the timetable items the simulation's schedule still has to spawn, sorted
 * by entry time. A two-second timer rebuilds the list, but only while the window is visible. When
 * the user closes the window it is only hidden; a close for any other reason disposes the timer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common.Helpers;
using RenviRen.Simulation;
using RenviRen.TimeTable;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Lists the trains the running schedule will send in within the next hour (at least ten),
    /// refreshed every few seconds.
    /// </summary>
    public class CheatWindow : Form
    {
        private const int MINUTES = 60;
        private const int MINTRAINS = 10;
        private Sim sim;
        private ListView trains;
        private Timer refresh;

        public CheatWindow(Sim sim)
        {
            this.sim = sim;
            Text = "Upcoming Trains";
            ClientSize = new Size(520, 260);
            ShowInTaskbar = false;

            trains = new ListView();
            trains.Dock = DockStyle.Fill;
            trains.View = View.Details;
            trains.FullRowSelect = true;
            trains.Columns.Add("Time", 70);
            trains.Columns.Add("Train", 90);
            trains.Columns.Add("Type", 60);
            trains.Columns.Add("Entry", 120);
            trains.Columns.Add("Towards", 150);
            Controls.Add(trains);

            refresh = new Timer();
            refresh.Interval = 2000;
            refresh.Tick += delegate { Fill(); };
            // Filling at once when the window is shown spares the first two-second wait, and
            // hiding the window stops the timer so a hidden window does no work.
            VisibleChanged += delegate { refresh.Enabled = Visible; if (Visible) Fill(); };
            FormClosing += CheatWindow_FormClosing;
        }

        private void Fill()
        {
            // With no schedule yet, the list keeps whatever it last showed.
            if (sim.schedule == null)
                return;
            trains.BeginUpdate();
            // The list is cleared and rebuilt each time, so any row selection is lost on every
            // refresh.
            trains.Items.Clear();
            foreach (TimeTableItem item in sim.schedule.GetUnspawned(MINUTES, MINTRAINS).OrderBy(i => i.EntryPoint_time))
            {
                // The entry time is shown as e.g. "12:00:16".
                ListViewItem row = new ListViewItem(DateHelper.FormatTime(item.EntryPoint_time));
                row.SubItems.Add(item.Train_ID);
                row.SubItems.Add(item.Train_Type);
                row.SubItems.Add(item.EntryPoint);
                row.SubItems.Add(item.End_NX);
                trains.Items.Add(row);
            }
            trains.EndUpdate();
        }

        private void CheatWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the window, so Main can show it again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling the close keeps the form and its timer alive for the next show.
                // Hiding raises VisibleChanged, which stops the timer.
                e.Cancel = true;
                Hide();
            }
            else
                refresh.Dispose();
        }
    }
}
