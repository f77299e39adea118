/*
 * A drop-down holds the ids of the consists in sim.consistList. A 500 ms timer redraws the chosen
 * train's Profile into the picture box, passing its speed in km/h. The list is rebuilt each time
 * the drop-down opens and keeps the current choice where it can. Closing the form disposes the
 * timer, so ticks stop calling Draw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Shows the track profile a running train's driver sees ahead: pick the train, and its
    /// profile is drawn and kept up to date.
    /// </summary>
    public class Profiles : Form
    {
        private Sim sim;
        private ComboBox trains = new ComboBox();
        private PictureBox canvas = new PictureBox();
        private Timer refresh = new Timer();

        public Profiles(Sim sim)
        {
            this.sim = sim;
            Text = "Track Profiles";
            ClientSize = new Size(640, 260);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;

            trains.Dock = DockStyle.Top;
            trains.DropDownStyle = ComboBoxStyle.DropDownList;
            // Refilling on every opening picks up trains added since the form was built.
            trains.DropDown += delegate { FillTrains(); };
            canvas.Dock = DockStyle.Fill;
            canvas.BackColor = Color.White;
            // Clears the old picture before drawing again at the new size.
            canvas.Resize += delegate { canvas.Image = null; Draw(); };
            Controls.Add(canvas);
            Controls.Add(trains);
            FillTrains();

            refresh.Interval = 500;
            refresh.Tick += delegate { Draw(); };
            refresh.Start();
            FormClosed += delegate { refresh.Dispose(); };
        }

        private void FillTrains()
        {
            // The choice is saved before Clear wipes it. It is restored only if that id is still
            // listed; otherwise the first train is chosen. With no trains nothing is selected, and
            // Draw does nothing.
            object selected = trains.SelectedItem;
            trains.Items.Clear();
            foreach (DictionaryEntry entry in sim.consistList.Consists)
                trains.Items.Add(entry.Key);
            if (selected != null && trains.Items.Contains(selected))
                trains.SelectedItem = selected;
            else if (trains.Items.Count > 0)
                trains.SelectedIndex = 0;
        }

        private void Draw()
        {
            // Returns early when nothing is picked, the id no longer resolves to a consist, or the
            // canvas has no area.
            Consist train = trains.SelectedItem == null ? null : sim.consistList.WithID((string)trains.SelectedItem);
            if (train == null || canvas.Width == 0 || canvas.Height == 0)
                return;
            // Speed is scaled by 3.6 (m/s to km/h) and rounded; for example, 13.9 gives 50.04, so
            // 50.
            train.Profile.Render(canvas, (int)Math.Round(train.Speed * 3.6));
            canvas.Invalidate();
        }
    }
}
