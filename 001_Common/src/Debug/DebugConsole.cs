/*
 * A console window whose Write methods can be called from any thread: calls made off the UI thread
 * are posted back to it, and each message is stored as a Line with its severity and drawn by hand
 * in the colour that severity gives. Toggle and Cleanup act on the windows the console owns as
 * well as on the console itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Debug
{
    /// <summary>
    /// Tool window that lists the debug messages written to it, newest last, coloured by severity.
    /// Toggle shows or hides it together with the windows it owns.
    /// </summary>
    public class DebugConsole : Form
    {
        private ListBox lines;

        public DebugConsole()
        {
            lines = new ListBox();
            lines.Dock = DockStyle.Fill;
            lines.BackColor = Color.Black;
            lines.ForeColor = Color.Silver;
            lines.Font = new Font("Courier New", 8.25F);
            lines.IntegralHeight = false;
            lines.HorizontalScrollbar = true;
            // Owner drawing makes the list raise DrawItem for every row, and that handler is where
            // the severity colour is applied.
            lines.DrawMode = DrawMode.OwnerDrawFixed;
            lines.DrawItem += new DrawItemEventHandler(lines_DrawItem);
            Controls.Add(lines);
            ClientSize = new Size(600, 240);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Debug Console";
        }

        public void Write(string text)
        {
            Write(text, Severity.Normal);
        }

        public void Write(string text, Severity severity)
        {
            // Messages that arrive after Cleanup are dropped instead of touching a disposed
            // window.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Posts the same call to the UI thread and returns without waiting for it to run.
                BeginInvoke(new Action<string, Severity>(Write), text, severity);
                return;
            }
            // A row reads e.g. "12:00:16 [Warning] text".
            lines.Items.Add(new Line(DateTime.Now.ToString("HH:mm:ss") + " [" + severity + "] " + text, severity));
            // Scrolls so the newest row is in view.
            lines.TopIndex = lines.Items.Count - 1;
        }

        public void Toggle()
        {
            Visible = !Visible;
            // Owned windows take the console's new visibility rather than flipping their own, so
            // they never end up out of step with it.
            foreach (Form owned in OwnedForms)
                owned.Visible = Visible;
        }

        /// <summary>Closes the console and the windows it owns for good.</summary>
        public void Cleanup()
        {
            foreach (Form owned in OwnedForms)
                owned.Dispose();
            Dispose();
        }

        void lines_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0)
                return;
            Line line = (Line)lines.Items[e.Index];
            // Relies on the enum's order: Error and above are red, Warning yellow, Normal and
            // Information white, and anything below Normal silver.
            Color colour = line.Severity >= Severity.Error ? Color.Red
                : line.Severity >= Severity.Warning ? Color.Yellow
                : line.Severity >= Severity.Normal ? Color.White : Color.Silver;
            using (Brush b = new SolidBrush(colour))
                e.Graphics.DrawString(line.Text, e.Font, b, e.Bounds);
        }

        class Line
        {
            public readonly string Text;
            public readonly Severity Severity;

            public Line(string text, Severity severity)
            {
                Text = text;
                Severity = severity;
            }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
