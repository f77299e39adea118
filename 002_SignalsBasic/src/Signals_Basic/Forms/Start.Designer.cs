namespace Signals_Basic.Forms
{
    partial class Start
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Start));
            this.introLabel = new System.Windows.Forms.Label();
            this.newButton = new System.Windows.Forms.Button();
            this.loadButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // introLabel
            // 
            this.introLabel.Location = new System.Drawing.Point(12, 12);
            this.introLabel.Name = "introLabel";
            this.introLabel.Size = new System.Drawing.Size(296, 40);
            resources.ApplyResources(this.introLabel, "introLabel");
            // 
            // newButton
            // 
            this.newButton.Location = new System.Drawing.Point(12, 60);
            this.newButton.Name = "newButton";
            this.newButton.Size = new System.Drawing.Size(296, 32);
            this.newButton.TabIndex = 0;
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // loadButton
            // 
            this.loadButton.Location = new System.Drawing.Point(12, 100);
            this.loadButton.Name = "loadButton";
            this.loadButton.Size = new System.Drawing.Size(296, 32);
            this.loadButton.TabIndex = 1;
            resources.ApplyResources(this.loadButton, "loadButton");
            this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
            // 
            // Start
            // 
            this.AcceptButton = this.newButton;
            this.ClientSize = new System.Drawing.Size(320, 144);
            this.Controls.Add(this.introLabel);
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.loadButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Start";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label introLabel;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button loadButton;
    }
}
