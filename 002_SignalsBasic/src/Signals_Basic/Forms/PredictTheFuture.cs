/*
 * A tool window listing scheduled engineering works by type, date, start time, end time and
 * location. Add creates each row and tags it with a CustomListItem holding the times, a colour
 * type and an id. The Sim's works events then update rows: a started work highlights rows with the
 * same start and end times, and a completed work removes the row with its id. The list is
 * owner-drawn, with striped backgrounds and a type-specific colour for highlighted rows. The last
 * column is sized to fill the remaining width when the form is built and after each user resize.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using RenviRen.GamePlay;
using Common.Helpers;
using RenviRen.Simulation;

namespace Signals_Basic.Forms
{
    public class PredictTheFuture : Form
    {
        private Sim simulation = null;
        private System.ComponentModel.IContainer components = null;
        private RenviRen.UI.SuperListView dataListView;
        private ColumnHeader workType;
        private ColumnHeader Date;
        private ColumnHeader startTime;
        private ColumnHeader endTime;
        private ColumnHeader location;

        public Sim Simulation
        {
            get
            {
                return simulation;
            }
            set
            {
                simulation = value;
            }
        }

        public PredictTheFuture(string title, Sim simulation)
        {

            InitializeComponent();

            
            Simulation = simulation;

            simulation.works.engineeringWorksComplete +=new EngineeringWorksCompleted(works_engineeringWorksComplete);
            simulation.works.engineeringWorksStarted += new EngineeringWorksStarted(works_engineeringWorksStarted);

            // Column 4 gets whatever width is left after columns 0–3, the vertical scroll bar and
            // the resize border. Example: client width 500, other columns 250, scroll bar 17 and
            // border 4 leave 229.
            this.dataListView.Columns[4].Width = ClientRectangle.Width - (dataListView.Columns[0].Width + dataListView.Columns[1].Width +
                dataListView.Columns[2].Width + dataListView.Columns[3].Width + SystemInformation.VerticalScrollBarWidth + SystemInformation.VerticalResizeBorderThickness);

          

        }

        /// <summary>
        /// Rows are matched by start and end time, not by ID, so every row sharing that time pair
        /// is highlighted. Update after Invalidate repaints at once, inside the loop.
        /// </summary>
        void works_engineeringWorksStarted(EngineeringWorkItem item)
        {
            foreach (ListViewItem listItem in dataListView.Items)
            {
                if (item.EndTime == ((CustomListItem)listItem.Tag).EndTime && item.StartTime == ((CustomListItem)listItem.Tag).StartTime)
                {
                    ((CustomListItem)listItem.Tag).Hilight = true;
                    dataListView.Invalidate();
                    dataListView.Update();
                }
            }
        }

        /// <summary>
        /// Rows are matched by ID. Only the first matching row is removed before returning, so a
        /// second row with the same ID stays in the list.
        /// </summary>
        void works_engineeringWorksComplete(EngineeringWorkItem item)
        {
            int i = 0;
            ListViewItem subItem = null;

            for (; i<dataListView.Items.Count; i++)
            {
                subItem = dataListView.Items[i];
                CustomListItem customItem = (CustomListItem)subItem.Tag;

                if (item.ID == customItem.ID)
                {
                    dataListView.Items.RemoveAt(i);
                    dataListView.Invalidate();
                    return;
                }
            }
        }


        /// <summary>
        /// colourType becomes CustomListItem.Type, which DrawSubItem compares with WorkType values.
        /// Sub-items must be added in column order: date, start time, end time, location. An end of
        /// DateTime.MaxValue means there is no end time and is shown as " -- ".
        /// </summary>
        internal void Add(string type, int colourType, DateTime start, DateTime end, string location, Guid id)
        {
            ListViewItem item = new ListViewItem(type);
            item.SubItems.Add(DateHelper.FormatDate(start));
            item.SubItems.Add(DateHelper.FormatTime(start));
            item.Tag = new CustomListItem(start, end, colourType, id);

            if (end != DateTime.MaxValue)
            {
                item.SubItems.Add(DateHelper.FormatTime(end));
            }
            else
            {
                item.SubItems.Add(" -- ");
            }

            item.SubItems.Add(location);
            
            dataListView.Items.Add(item);
        }

        private void PredictTheFuture_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close is cancelled and the form is hidden, so its rows survive and it can be
            // shown again. Other close reasons, such as application exit, let the form close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void PredictTheFuture_Resize(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Left empty: in Details view each cell is painted by DrawSubItem.
        /// </summary>
        private void dataListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {

        }

        private void dataListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Runs once per cell. Odd row indexes get light grey and even ones white. A highlighted
        /// row then overrides this with blue for INFRA, red for SIGNAL or yellow for any other
        /// type, while unhighlighted rows keep their stripe. The fill covers e.Bounds and DrawText
        /// puts the default text on top.
        /// </summary>
        private void dataListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // IndexOf searches the item list linearly for every cell drawn.
            int x = dataListView.Items.IndexOf(e.Item);
            SolidBrush b;

            if (x % 2 != 0)
                b = new SolidBrush(Color.FromArgb(246, 246, 246));
            else
                b = new SolidBrush(Color.FromArgb(255, 255, 255));


            CustomListItem item = (CustomListItem)e.Item.Tag;

            if (item.Type == (int)WorkType.INFRA)
                if (item.Hilight)
                    b = new SolidBrush(Color.FromArgb(135, 166, 255));

            if (item.Type == (int)WorkType.SIGNAL)
                if (item.Hilight)
                    b = new SolidBrush(Color.FromArgb(255, 108, 108));

            if (item.Type != (int)WorkType.INFRA && item.Type != (int)WorkType.SIGNAL)
                if (item.Hilight)
                    b = new SolidBrush(Color.FromArgb(254, 237, 144));



            e.Graphics.FillRectangle(b, e.Bounds);
            e.DrawText();
        }

        /// <summary>
        /// Uses the same width formula as the constructor. ResizeEnd fires when the user finishes a
        /// resize, not during the drag.
        /// </summary>
        private void PredictTheFuture_ResizeEnd(object sender, EventArgs e)
        {
            this.dataListView.Columns[4].Width = ClientRectangle.Width - (dataListView.Columns[0].Width + dataListView.Columns[1].Width +
                dataListView.Columns[2].Width + dataListView.Columns[3].Width + SystemInformation.VerticalScrollBarWidth + SystemInformation.VerticalResizeBorderThickness);
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PredictTheFuture));
            this.dataListView = new RenviRen.UI.SuperListView();
            this.workType = new System.Windows.Forms.ColumnHeader();
            this.Date = new System.Windows.Forms.ColumnHeader();
            this.startTime = new System.Windows.Forms.ColumnHeader();
            this.endTime = new System.Windows.Forms.ColumnHeader();
            this.location = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // dataListView
            // 
            this.dataListView.AccessibleDescription = null;
            this.dataListView.AccessibleName = null;
            resources.ApplyResources(this.dataListView, "dataListView");
            this.dataListView.BackColor = System.Drawing.Color.White;
            this.dataListView.BackgroundImage = null;
            this.dataListView.CausesValidation = false;
            this.dataListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.workType,
            this.Date,
            this.startTime,
            this.endTime,
            this.location});
            this.dataListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.dataListView.MultiSelect = false;
            this.dataListView.Name = "dataListView";
            this.dataListView.OwnerDraw = true;
            this.dataListView.UseCompatibleStateImageBehavior = false;
            this.dataListView.View = System.Windows.Forms.View.Details;
            this.dataListView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.dataListView_DrawColumnHeader);
            this.dataListView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.dataListView_DrawItem);
            this.dataListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.dataListView_DrawSubItem);
            // 
            // workType
            // 
            resources.ApplyResources(this.workType, "workType");
            // 
            // Date
            // 
            resources.ApplyResources(this.Date, "Date");
            // 
            // startTime
            // 
            resources.ApplyResources(this.startTime, "startTime");
            // 
            // endTime
            // 
            resources.ApplyResources(this.endTime, "endTime");
            // 
            // location
            // 
            resources.ApplyResources(this.location, "location");
            // 
            // $this
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            this.Controls.Add(this.dataListView);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PredictTheFuture";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PredictTheFuture_FormClosing);
            this.Resize += new System.EventHandler(this.PredictTheFuture_Resize);
            this.ResizeEnd += new System.EventHandler(this.PredictTheFuture_ResizeEnd);
            this.ResumeLayout(false);
        }

    }



    /// <summary>
    /// Per-row data stored in ListViewItem.Tag. Hilight starts false and is set only by the
    /// works-started handler.
    /// </summary>
    public class CustomListItem
    {
        private DateTime startTime;
        Guid id;
        bool hilight;
        DateTime endTime;
        int type;

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }


        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }


        public bool Hilight
        {
            get { return hilight; }
            set { hilight = value; }
        }
     

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }
      

        public int Type
        {
            get { return type; }
            set { type = value; }
        }


        /// <summary>
        /// Creates a new custom item for the predict the future list view
        /// </summary>
        /// <param name="start">The start time of the work</param>
        /// <param name="end">The end time of the work</param>
        /// <param name="type">The type of the work</param>
        public CustomListItem(DateTime start, DateTime end, int type, Guid id)
        {
            StartTime = start;
            EndTime = end;
            Type = type;
            ID = id;
        }
    }
}
