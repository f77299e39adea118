namespace RenviRen.UI
{
    partial class NoteForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.currentNotes = new System.Windows.Forms.ListView();
            this.text = new System.Windows.Forms.ColumnHeader();
            this.historyNotes = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.currentNotes);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.historyNotes);
            this.splitContainer1.Resize += new System.EventHandler(this.splitContainer1_Resize);
            // 
            // currentNotes
            // 
            this.currentNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.currentNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.text});
            resources.ApplyResources(this.currentNotes, "currentNotes");
            this.currentNotes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.currentNotes.MultiSelect = false;
            this.currentNotes.Name = "currentNotes";
            this.currentNotes.UseCompatibleStateImageBehavior = false;
            this.currentNotes.View = System.Windows.Forms.View.Details;
            this.currentNotes.MouseClick += new System.Windows.Forms.MouseEventHandler(this.currentNotes_MouseClick);
            // 
            // historyNotes
            // 
            this.historyNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.historyNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            resources.ApplyResources(this.historyNotes, "historyNotes");
            this.historyNotes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.historyNotes.MultiSelect = false;
            this.historyNotes.Name = "historyNotes";
            this.historyNotes.UseCompatibleStateImageBehavior = false;
            this.historyNotes.View = System.Windows.Forms.View.Details;
            // 
            // NoteForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NoteForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.NoteForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoteForm_FormClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView currentNotes;
        private System.Windows.Forms.ColumnHeader text;
        private System.Windows.Forms.ListView historyNotes;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
