/*
 * A small dialog holds a track bar set to the given volume and an OK button that closes it with
 * DialogResult.OK. The caller reads the chosen level from Vol.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>Asks for the sound volume, 0 to 100.</summary>
    public class Volume : Form
    {
        private TrackBar volumeBar;

        public Volume(int volume)
        {
            volumeBar = new TrackBar();
            volumeBar.Minimum = 0;
            volumeBar.Maximum = 100;
            volumeBar.TickFrequency = 10;
            // Set after Minimum and Maximum so the 0–100 range applies; a value outside it throws
            // ArgumentOutOfRangeException.
            volumeBar.Value = volume;
            volumeBar.SetBounds(12, 12, 236, 45);

            Button ok = new Button();
            ok.Text = "OK";
            // With ShowDialog, clicking OK closes the form and returns OK without a handler.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(84, 64, 92, 28);

            Controls.Add(volumeBar);
            Controls.Add(ok);
            AcceptButton = ok;
            Text = "Volume";
            ClientSize = new Size(260, 104);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public int Vol
        {
            // Reads the bar live, so it also holds a moved value when the dialog was closed
            // without OK.
            get { return volumeBar.Value; }
        }
    }
}
