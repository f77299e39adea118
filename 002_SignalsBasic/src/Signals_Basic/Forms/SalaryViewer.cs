/*
 * A tool window showing recent salary changes, newest first. The constructor loads every existing
 * entry from Sim.salary and subscribes to salaryChange. Each later change adds the newest entry
 * and trims the list to 25 rows. Rows with a negative amount are painted red and the rest are
 * striped. A user close hides the form instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenviRen.Simulation;
using RenviRen.UI;
using System.Drawing;

namespace Signals_Basic.Forms
{
    public class SalaryViewer : Form
    {
        Sim Simulation = null;
        private System.ComponentModel.IContainer components = null;
        private SuperListView listview;
        private ColumnHeader Time;
        private ColumnHeader action;
        private ColumnHeader amount;

        public SalaryViewer(Sim Simulation, Form parent)
        {
            InitializeComponent();

            this.Simulation = Simulation;
            Simulation.salary.salaryChange += new SalaryChange(salary_salaryChange);

            // Column 1 takes whatever width columns 0 and 2 leave.
            this.listview.Columns[1].Width = this.listview.Width - this.listview.Columns[0].Width - this.listview.Columns[2].Width;

            // Entries are loaded in order and each is inserted at the top, so the last entry ends
            // up first. No culling happens here, so the list can start with more than 25 rows.
            for (int i = 0; i < Simulation.salary.Count; i++)
            {
                AddItem(Simulation.salary[i]);
            }
        }

        private void AddItem(SalaryItem salaryItem)
        {
            ListViewItem item = new ListViewItem(Common.Helpers.DateHelper.FormatTime(salaryItem.Time));
            // The action text comes from Simulation.Loc.Get, using the reason cast to uint.
            item.SubItems.Add(Simulation.Loc.Get((uint)salaryItem.Reason));
            item.SubItems.Add(salaryItem.Amount.ToString());

            // Inserting at index 0 keeps the newest row on top, so culling from the end removes
            // the oldest rows.
            listview.Items.Insert(0, item);
        }

        private void salary_salaryChange(int newValue)
        {
            // The new row is read from salary.Last rather than built from newValue.
            AddItem(Simulation.salary.Last);
            CullOldSalaryItems();
        }

        private void CullOldSalaryItems()
        {
            // Example: with 27 rows, the two bottom (oldest) rows are removed.
            while (listview.Items.Count > 25)
            {
                listview.Items.RemoveAt(listview.Items.Count - 1);
            }
        }

        private void SalaryViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void SalaryViewer_Resize(object sender, EventArgs e)
        {

        }

        private void listview_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            int x = listview.Items.IndexOf(e.Item);
            SolidBrush b;

            // The amount is parsed back from the text of column 2. Every cell in the row repeats
            // this check, so a negative amount turns the whole row red, overriding the stripe.
            if (Convert.ToInt32(e.Item.SubItems[2].Text) < 0)
            {
                b = new SolidBrush(Color.FromArgb(255, 147, 147));
            }
            else if (x % 2 != 0)
            {
                b = new SolidBrush(Color.FromArgb(246, 246, 246));
            }
            else
            {
                b = new SolidBrush(Color.FromArgb(255, 255, 255));
            }


            e.Graphics.FillRectangle(b, e.Bounds);
            e.DrawText();
        }

        private void listview_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void SalaryViewer_ResizeEnd(object sender, EventArgs e)
        {
            this.listview.Columns[1].Width = this.listview.Width - this.listview.Columns[0].Width - this.listview.Columns[2].Width;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SalaryViewer));
            this.listview = new RenviRen.UI.SuperListView();
            this.Time = new System.Windows.Forms.ColumnHeader();
            this.action = new System.Windows.Forms.ColumnHeader();
            this.amount = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listview
            // 
            this.listview.AccessibleDescription = null;
            this.listview.AccessibleName = null;
            resources.ApplyResources(this.listview, "listview");
            this.listview.BackgroundImage = null;
            this.listview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Time,
            this.action,
            this.amount});
            this.listview.Font = null;
            this.listview.FullRowSelect = true;
            this.listview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listview.HideSelection = false;
            this.listview.Name = "listview";
            this.listview.OwnerDraw = true;
            this.listview.UseCompatibleStateImageBehavior = false;
            this.listview.View = System.Windows.Forms.View.Details;
            this.listview.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listview_DrawColumnHeader);
            this.listview.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listview_DrawSubItem);
            // 
            // Time
            // 
            resources.ApplyResources(this.Time, "Time");
            // 
            // action
            // 
            resources.ApplyResources(this.action, "action");
            // 
            // amount
            // 
            resources.ApplyResources(this.amount, "amount");
            // 
            // $this
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.listview);
            this.DoubleBuffered = true;
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SalaryViewer";
            this.ShowIcon = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SalaryViewer_FormClosing);
            this.Resize += new System.EventHandler(this.SalaryViewer_Resize);
            this.ResizeEnd += new System.EventHandler(this.SalaryViewer_ResizeEnd);
            this.ResumeLayout(false);
        }
    }
}
