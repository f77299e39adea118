using System;
using System.Windows.Forms;
using System.Drawing;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// A progress window centred on the parent's screen, with no control box. The bar runs from 0
    /// to 1000, starts full, and is driven by SetPosition.
    /// </summary>
    public class WaitForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ProgressBar bar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
            this.bar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // bar
            // 
            this.bar.AccessibleDescription = null;
            this.bar.AccessibleName = null;
            resources.ApplyResources(this.bar, "bar");
            this.bar.BackgroundImage = null;
            this.bar.Font = null;
            this.bar.Maximum = 1000;
            this.bar.Name = "bar";
            this.bar.Value = 1000;
            // 
            // $this
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.bar);
            this.DoubleBuffered = true;
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;

            this.ResumeLayout(false);
        }

        public WaitForm(Form parent)
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.Manual;
            Screen currentScreen = Screen.FromHandle(parent.Handle);
            Left = Math.Abs((currentScreen.WorkingArea.Width - Width) / 2) + currentScreen.WorkingArea.Left;
            Top = Math.Abs((currentScreen.WorkingArea.Height - Height) / 2) + currentScreen.WorkingArea.Top;
        }


        public void SetPosition(double value)
        {
            // Maps a fraction onto the bar: 0.25 gives 250. Values outside 0–1 are out of the
            // bar's range. DoEvents lets the bar repaint while the caller keeps the UI thread
            // busy.
            bar.Value = (int)(value * (bar.Maximum - bar.Minimum) + bar.Minimum);
            Application.DoEvents();
        }
    }
}
