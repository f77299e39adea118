namespace RenviRen.UI
{
    partial class CatenarySwitchesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel catenaryPanel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatenarySwitchesForm));
            this.catenaryPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // catenaryPanel
            // 
            this.catenaryPanel.AccessibleDescription = null;
            this.catenaryPanel.AccessibleName = null;
            resources.ApplyResources(this.catenaryPanel, "catenaryPanel");
            this.catenaryPanel.BackColor = System.Drawing.Color.White;
            this.catenaryPanel.BackgroundImage = null;
            this.catenaryPanel.Font = null;
            this.catenaryPanel.Name = "catenaryPanel";
            // 
            // CatenarySwitchesForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = null;
            this.Controls.Add(this.catenaryPanel);
            this.Font = null;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CatenarySwitchesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CatenarySwitchesForm_FormClosing);
            this.Resize += new System.EventHandler(this.CatenarySwitchesForm_Resize);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
