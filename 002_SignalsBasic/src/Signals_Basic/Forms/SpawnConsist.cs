/*
 * The constructor fills the entry list with descriptions of SpawnPoint tracks. The destination
 * list gets each distinct non-empty HeadedTowardsLeft or HeadedTowardsRight name from sim.tracks.
 * spawn_Click validates the inputs, looks up the physics for the train type, builds a Consist,
 * adds it to sim.consistList and closes. On any failure it shows a message and leaves the form
 * open, with nothing added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenviRen;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Puts a train on an entry track by hand: its number, entry, destination, length, top speed
    /// and train type (a TrainTypes id of the timetable).
    /// </summary>
    public class SpawnConsist : Form
    {
        private Sim sim;
        private TextBox id = new TextBox();
        private ComboBox entry = new ComboBox();
        private ComboBox towards = new ComboBox();
        private NumericUpDown length = new NumericUpDown();
        private NumericUpDown speed = new NumericUpDown();
        private NumericUpDown physics = new NumericUpDown();

        public SpawnConsist(Sim sim)
        {
            this.sim = sim;
            Text = "Spawn Train";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(280, 236);

            // A list rather than a set keeps destinations in the order they are first met while
            // skipping repeats.
            List<string> destinations = new List<string>();
            foreach (Track t in sim.tracks)
            {
                if (t.TrackType == Track.Type.SpawnPoint)
                    entry.Items.Add(t.Description);
                foreach (string d in new string[] { t.HeadedTowardsLeft, t.HeadedTowardsRight })
                    if (!string.IsNullOrEmpty(d) && !destinations.Contains(d))
                        destinations.Add(d);
            }
            towards.Items.AddRange(destinations.ToArray());
            entry.DropDownStyle = ComboBoxStyle.DropDownList;
            towards.DropDownStyle = ComboBoxStyle.DropDownList;
            // With no spawn points or destinations the combo stays unselected. Its Text is then
            // empty when spawn_Click reads it.
            if (entry.Items.Count > 0) entry.SelectedIndex = 0;
            if (towards.Items.Count > 0) towards.SelectedIndex = 0;
            // Next excludes its upper bound, so this gives "99" plus 100 to 998, such as 99457.
            // Clashes with running trains are caught in spawn_Click.
            id.Text = "99" + sim.RandomProvider.Next(100, 999);
            length.Maximum = 750; length.Minimum = 10; length.Value = 100;
            speed.Maximum = 200; speed.Minimum = 10; speed.Value = 100;
            // The train type defaults to 1 and is the key passed to ConsistPhysics.
            physics.Maximum = 10000; physics.Minimum = 0; physics.Value = 1;

            // fields and labels are parallel arrays, one row each, 30 px apart starting at y 12.
            // Labels sit 3 px lower to line up with the controls, and the last row ends at 186,
            // above the button.
            Control[] fields = { id, entry, towards, length, speed, physics };
            string[] labels = { "Train", "Entry track", "Towards", "Length (m)", "Speed (km/h)", "Train type" };
            for (int i = 0; i < fields.Length; i++)
            {
                Label l = new Label();
                l.Text = labels[i];
                l.SetBounds(12, 15 + i * 30, 90, 20);
                fields[i].SetBounds(104, 12 + i * 30, 164, 24);
                Controls.Add(l);
                Controls.Add(fields[i]);
            }
            Button spawn = new Button();
            spawn.Text = "Spawn";
            spawn.SetBounds(176, 196, 92, 28);
            spawn.Click += spawn_Click;
            Controls.Add(spawn);
            // Enter in any field triggers spawn_Click.
            AcceptButton = spawn;
        }

        private void spawn_Click(object sender, EventArgs e)
        {
            Track track = sim.TrackByDescription(entry.Text);
            string message = null;
            // Checks run in order, and only the first failing one is reported.
            if (track == null || id.Text.Length == 0)
                message = "Choose an entry track and a train number.";
            else if (track.Occupied)
                message = "The entry track is occupied.";
            else if (sim.consistList.Contains(id.Text))
                message = "A train with this number is running already.";
            if (message != null)
            {
                MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            VehiclePhysics model;
            try
            {
                // An unknown train type surfaces as KeyNotFoundException. It is caught below and
                // reported, and no train is created.
                model = sim.consistList.ConsistPhysics((int)physics.Value);
            }
            catch (KeyNotFoundException)
            {
                MessageBox.Show("The timetable has no train type " + physics.Value + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Maps the track's direction onto the vehicle direction type; anything other than Left
            // becomes Right.
            RenviRen.Vehicles.Direction direction = track.SpawnDirection == RenviRen.Direction.Left
                ? RenviRen.Vehicles.Direction.Left : RenviRen.Vehicles.Direction.Right;
            Consist train = new Consist(sim, RenviRen.Vehicles.Type.Passenger, id.Text, (int)length.Value,
                (double)speed.Value, direction, false, towards.Text, false);
            train.SpawnTrack = track;
            train.ExitFullName = towards.Text;
            // The track's MaxSpeed is divided by 3.6 to give the starting signal speed; for
            // example, 90 becomes 25.
            train.CurrentSignalSpeed = track.MaxSpeed / 3.6;
            train.Physics = model;
            train.Train_Type = "Extra";
            // The consist is added only after all its fields are set, so the simulation never
            // holds a half-built train.
            sim.consistList.Add(train);
            Close();
        }
    }
}
