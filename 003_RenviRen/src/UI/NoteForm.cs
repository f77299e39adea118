/*
 * Shows timetable delays and deviations as dated notes in a tool window inside the main MDI form.
 * The schedule's PushToNoteForm event delivers a timetable item, plus an optional item it follows,
 * and the handler turns them into one line at the top of the current list. The first push also
 * adds a greeting and shows the window. Right-clicking the selected note moves it into a history
 * list that keeps only the five newest. A user close hides the window instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using RenviRen.Simulation;
using RenviRen.TimeTable;

namespace RenviRen.UI
{
    public partial class NoteForm : Form
    {
        private Sim simulation;
        /// <summary>
        /// Set on the first pushed note, so the greeting and Show run only once; later pushes never
        /// re-show a hidden window.
        /// </summary>
        private bool broughtToFront = false;

        public NoteForm(Sim simulation, Form parent)
        {
            InitializeComponent();
            simulation.schedule.PushToNoteForm += new OnPushToNoteForm(schedule_PushToNoteForm);
            this.MdiParent = parent;
            this.simulation = simulation;
            currentNotes.Columns[0].Width = splitContainer1.Width;
            historyNotes.Columns[0].Width = splitContainer1.Width;
        }

        private void schedule_PushToNoteForm(TimeTableItem item, TimeTableItem followingOnitem)
        {
            string Result = item.Train_Type + " " + item.Train_ID + " ";
            string traction;
            // Traction code: E when catenary is needed and only a front pantograph exists, ET for
            // other catenary consists, D when no catenary is needed.
            if(simulation.consistList.ConsistPhysics(item.TrainModel).NeedsCatenary)
            {
                if(simulation.consistList.ConsistPhysics(item.TrainModel).HasFrontPantoOnly)
                    traction = "E";
                else
                    traction = "ET";
            }
            else
                traction = "D";

            Result += traction;

            if(item.FAC)
                Result += " FAC";

            // Truncation drops the fraction, so 7.9 minutes prints as "+ 7".
            Result += " + " + ((int)Math.Truncate(item.MinutesDelayed));

            if (followingOnitem != null)
                Result += " "+simulation.Loc.Get(72, " after") + " " + followingOnitem.Train_Type + " " + followingOnitem.Train_ID;

            // Inserts go to index 0, so the greeting is added first and then appears below the
            // note that follows it.
            if (!broughtToFront)
            {
                Receive(simulation.Loc.Get(73,"here are your delays and deviations of the timetable! Good luck!"));
            }

            ReceiveAtStart(Result, item.ExpectedTime);

            if (!broughtToFront)
            {
                broughtToFront = true;
                base.Show();
                this.BringToFront();
            }
        }

        public void ReceiveAtStart(string text, DateTime time)
        {
            // Stamped with the train's expected time, not the simulation clock. "HH" is the
            // 24-hour format, so 14:05 shows as [14:05].
            currentNotes.Items.Insert(0,new ListViewItem(time.ToString("[HH:mm] ") + text));
        }

        public void Receive(string text)
        {
            currentNotes.Items.Insert(0, new ListViewItem(simulation.timer.Now.ToString("[HH:mm] ") + text));
        }

        private void MoveToHistory(int index)
        {
            ListViewItem item = currentNotes.Items[index];
            currentNotes.Items.Remove(item);
            historyNotes.Items.Insert(0, item);
            // The newest item sits at index 0, so removing the last one drops the oldest.
            if (historyNotes.Items.Count > 5)
            {
                historyNotes.Items.RemoveAt(historyNotes.Items.Count - 1);
            }
        }

        private void splitContainer1_Resize(object sender, EventArgs e)
        {
            currentNotes.Columns[0].Width = splitContainer1.Width;
            historyNotes.Columns[0].Width = splitContainer1.Width;
        }

        private void currentNotes_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                // MultiSelect is off, so at most one index is selected; a right-click with nothing
                // selected does nothing.
                if (currentNotes.SelectedIndices.Count == 1)
                    MoveToHistory(currentNotes.SelectedIndices[0]);
                else
                    return;
            }
        }

        private void NoteForm_Load(object sender, EventArgs e)
        {

        }

        private void NoteForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only user closes are turned into a hide; other close reasons still close the
                // form.
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
