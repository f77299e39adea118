using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;
using RenviRen.UI;
using CuteClock;

namespace RenviRen.UI
{
 partial class CommunicationsForm
 {
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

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
   System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationsForm));
   this.splitContainer1 = new System.Windows.Forms.SplitContainer();
   this.conversationWindow = new RenviRen.UI.SuperListView();
   this.Channel = new System.Windows.Forms.ColumnHeader();
   this.transmitter = new System.Windows.Forms.ColumnHeader();
   this.text = new System.Windows.Forms.ColumnHeader();
   this.commMessageWindow = new System.Windows.Forms.TextBox();
   this.statementChooserPanel = new System.Windows.Forms.FlowLayoutPanel();
   this.message = new System.Windows.Forms.Label();
   this.clockPanel = new System.Windows.Forms.Panel();
   this.rightIndicator = new Common.Helpers.SuperPanel();
   this.callBox = new System.Windows.Forms.PictureBox();
   this.scrollBox = new System.Windows.Forms.ScrollableControl();
   this.leftIndicator = new Common.Helpers.SuperPanel();
   this.splitContainer1.Panel1.SuspendLayout();
   this.splitContainer1.Panel2.SuspendLayout();
   this.splitContainer1.SuspendLayout();
   this.clockPanel.SuspendLayout();
   ((System.ComponentModel.ISupportInitialize)(this.callBox)).BeginInit();
   this.SuspendLayout();
   // 
   // splitContainer1
   // 
   resources.ApplyResources(this.splitContainer1, "splitContainer1");
   this.splitContainer1.BackColor = System.Drawing.Color.Transparent;
   this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
   this.splitContainer1.Name = "splitContainer1";
   // 
   // splitContainer1.Panel1
   // 
   this.splitContainer1.Panel1.Controls.Add(this.conversationWindow);
   this.splitContainer1.Panel1.Controls.Add(this.commMessageWindow);
   // 
   // splitContainer1.Panel2
   // 
   this.splitContainer1.Panel2.Controls.Add(this.statementChooserPanel);
   this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
   // 
   // conversationWindow
   // 
   this.conversationWindow.AllowDrop = true;
   resources.ApplyResources(this.conversationWindow, "conversationWindow");
   this.conversationWindow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.conversationWindow.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Channel,
            this.transmitter,
            this.text});
   this.conversationWindow.FullRowSelect = true;
   this.conversationWindow.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
   this.conversationWindow.HideSelection = false;
   this.conversationWindow.MultiSelect = false;
   this.conversationWindow.Name = "conversationWindow";
   this.conversationWindow.OwnerDraw = true;
   this.conversationWindow.ShowGroups = false;
   this.conversationWindow.UseCompatibleStateImageBehavior = false;
   this.conversationWindow.View = System.Windows.Forms.View.Details;
   this.conversationWindow.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.conversationWindow_DrawColumnHeader);
   this.conversationWindow.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.conversationWindow_DrawItem);
   this.conversationWindow.MouseDown += new System.Windows.Forms.MouseEventHandler(this.conversationWindow_MouseDown);
   this.conversationWindow.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.conversationWindow_DrawSubItem);
   this.conversationWindow.Click += new System.EventHandler(this.conversationWindow_Click);
   // 
   // Channel
   // 
   resources.ApplyResources(this.Channel, "Channel");
   // 
   // transmitter
   // 
   resources.ApplyResources(this.transmitter, "transmitter");
   // 
   // text
   // 
   resources.ApplyResources(this.text, "text");
   // 
   // commMessageWindow
   // 
   resources.ApplyResources(this.commMessageWindow, "commMessageWindow");
   this.commMessageWindow.BorderStyle = System.Windows.Forms.BorderStyle.None;
   this.commMessageWindow.Name = "commMessageWindow";
   this.commMessageWindow.ReadOnly = true;
   // 
   // statementChooserPanel
   // 
   resources.ApplyResources(this.statementChooserPanel, "statementChooserPanel");
   this.statementChooserPanel.BackColor = System.Drawing.SystemColors.Window;
   this.statementChooserPanel.Name = "statementChooserPanel";
   // 
   // message
   // 
   resources.ApplyResources(this.message, "message");
   this.message.BackColor = System.Drawing.Color.Gold;
   this.message.Name = "message";
   // 
   // clockPanel
   // 
   this.clockPanel.BackColor = System.Drawing.Color.Transparent;
   this.clockPanel.Controls.Add(this.message);
   this.clockPanel.Controls.Add(this.rightIndicator);
   this.clockPanel.Controls.Add(this.callBox);
   resources.ApplyResources(this.clockPanel, "clockPanel");
   this.clockPanel.Name = "clockPanel";
   // 
   // rightIndicator
   // 
   resources.ApplyResources(this.rightIndicator, "rightIndicator");
   this.rightIndicator.BackColor = System.Drawing.Color.Transparent;
   this.rightIndicator.Name = "rightIndicator";
   // 
   // callBox
   // 
   resources.ApplyResources(this.callBox, "callBox");
   this.callBox.Name = "callBox";
   this.callBox.TabStop = false;
   this.callBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.callBox_MouseDown);
   this.callBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.callBox_MouseUp);
   // 
   // scrollBox
   // 
   resources.ApplyResources(this.scrollBox, "scrollBox");
   this.scrollBox.BackColor = System.Drawing.SystemColors.ActiveBorder;
   this.scrollBox.Name = "scrollBox";
   this.scrollBox.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBox_Scroll);
   this.scrollBox.Resize += new System.EventHandler(this.scrollBox_Resize);
   // 
   // leftIndicator
   // 
   resources.ApplyResources(this.leftIndicator, "leftIndicator");
   this.leftIndicator.BackColor = System.Drawing.Color.Transparent;
   this.leftIndicator.Name = "leftIndicator";
   // 
   // CommunicationsForm
   // 
   resources.ApplyResources(this, "$this");
   this.ControlBox = false;
   this.Controls.Add(this.leftIndicator);
   this.Controls.Add(this.scrollBox);
   this.Controls.Add(this.splitContainer1);
   this.Controls.Add(this.clockPanel);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
   this.KeyPreview = true;
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.Name = "CommunicationsForm";
   this.Load += new System.EventHandler(this.CommunicationsForm_Load);
   this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommunicationsForm_FormClosed);
   this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CommunicationsForm_KeyUp);
   this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommunicationsForm_FormClosing);
   this.Resize += new System.EventHandler(this.CommunicationsForm_Resize);
   this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommunicationsForm_KeyDown);
   this.ResizeEnd += new System.EventHandler(this.CommunicationsForm_ResizeEnd);
   this.splitContainer1.Panel1.ResumeLayout(false);
   this.splitContainer1.Panel1.PerformLayout();
   this.splitContainer1.Panel2.ResumeLayout(false);
   this.splitContainer1.ResumeLayout(false);
   this.clockPanel.ResumeLayout(false);
   this.clockPanel.PerformLayout();
   ((System.ComponentModel.ISupportInitialize)(this.callBox)).EndInit();
   this.ResumeLayout(false);

  }

  #endregion

  private System.Windows.Forms.SplitContainer splitContainer1;
  private SuperListView conversationWindow;
  private ColumnHeader transmitter;
  private Label message;
  private ColumnHeader text;
  private FlowLayoutPanel statementChooserPanel;
  private ColumnHeader Channel;
  private TextBox commMessageWindow;
  public CommPanel panel;
  private Common.Helpers.SuperPanel leftIndicator;
  private Common.Helpers.SuperPanel rightIndicator;
  public CuteClock.CuteClock clock;
  public CuteClock.CuteDigiClock digiClock;
  private Panel clockPanel;
  private PictureBox callBox;
  private ScrollableControl scrollBox;
  private int neighbourLeft;
  private int signalLeft;
  private int trackLeft;
  private int rightMost;
  private Element CallElement;
  private List<Bitmap> bitmaps;
  public Common.Helpers.LocalizationAgent Loc { get { return simulation.Loc; } }
  Dictionary<string, int> indices;
  PrivateFontCollection fonts;
  private XmlDataDocument communicationStrings;
  string langID;
  Color[] Colors;
  private ListViewItem currentItem;
  private Control focused;
  private RenviRen.Simulation.Sim simulation;
 }
}
