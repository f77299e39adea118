/*
 * Builds flank-protection entries and keeps them in flankData, grouped by the Track each one uses
 * as its trigger. Start, or the space key, creates an empty ActiveFlank. The caller then hands
 * objects to PassObject: a Switch becomes a requirement and a Track becomes the trigger, and Add
 * is enabled once Valid passes. Add files the flank under its trigger and resets the buttons. The
 * right-hand list shows every stored entry, or only the current trigger's entries while one with
 * existing entries is chosen. Selecting an entry looks it up by its text and calls Show on it;
 * Save writes flankData as XML and Load merges a file in through FlankList.Load.
 */
using RenviRen;
using RenviRen.Routes;
using RenviRen.Simulation;
using Signals_Basic.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Signals_Basic.Design
{
    public class FlankDesigner : Form
    {
        /// <summary>
        /// Only used to hand to FlankList.Load when a file is read; set from outside through the
        /// Simulation property.
        /// </summary>
        private Sim sim;

        /// <summary>
        /// A trigger gets its list when its first flank is added here or by Load. Remove can leave
        /// an empty list behind, so flankData.Count counts triggers rather than entries; Count
        /// gives the entry total.
        /// </summary>
        private Dictionary<Track, List<Flank>> flankData;

        /// <summary>
        /// Entry currently selected in filterBox; Remove deletes it and closing the form hides it.
        /// </summary>
        private Flank edited;

        /// <summary>
        /// Last entry that Show was called on, hidden when a different entry is selected so only
        /// one is shown at a time.
        /// </summary>
        private Flank previousEdit;

        /// <summary>
        /// Flank under construction; null whenever no build is in progress, which makes PassObject
        /// do nothing.
        /// </summary>
        private Flank activeFlank;

        private IContainer components;

        private Label label1;

        private Label occLabel;

        private ListBox currentBox;

        private Button addButton;

        private Button loadButton;

        private Button writeButton;

        private Button cancelButton;

        private Button startButton;

        private Button removeButton;

        private ListBox filterBox;

        private SaveFileDialog saveFileDialog;

        private OpenFileDialog openFileDialog;

        private Button FlankClearHighlight;

        public Sim Simulation
        {
            get
            {
                return this.sim;
            }
            set
            {
                this.sim = value;
            }
        }

        public Flank ActiveFlank
        {
            get
            {
                return this.activeFlank;
            }
            set
            {
                this.activeFlank = value;
            }
        }

        /// <summary>
        /// Sums every trigger's list, e.g. one trigger with 3 flanks and another with 1 gives 4.
        /// </summary>
        public int Count
        {
            get
            {
                int num = 0;
                foreach (KeyValuePair<Track, List<Flank>> current in this.flankData)
                {
                    num += current.Value.Count;
                }
                return num;
            }
        }

        public FlankDesigner()
        {
            this.InitializeComponent();
            this.flankData = new Dictionary<Track, List<Flank>>();
        }

        /// <summary>
        /// Save and Load stay disabled until Add or Clear ends the build.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            this.cancelButton.Enabled = true;
            this.startButton.Enabled = false;
            this.writeButton.Enabled = false;
            this.loadButton.Enabled = false;
            this.ActiveFlank = new Flank();
        }

        /// <summary>
        /// Discards the flank without storing it, clears the left-hand display and brings back the
        /// full entry list.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.ActiveFlank = null;
            this.addButton.Enabled = false;
            this.ConnectFlankToGUI();
            this.startButton.Enabled = true;
            this.cancelButton.Enabled = false;
            this.writeButton.Enabled = true;
            this.loadButton.Enabled = true;
            this.UnFilter();
        }

        /// <summary>
        /// The trigger's list is created on first use, so several flanks can share one trigger.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            if (this.ActiveFlank != null)
            {
                if (!this.flankData.ContainsKey(this.ActiveFlank.Trigger))
                {
                    this.flankData.Add(this.ActiveFlank.Trigger, new List<Flank>());
                }
                this.flankData[this.ActiveFlank.Trigger].Add(this.ActiveFlank);
            }
            this.ActiveFlank = null;
            this.addButton.Enabled = false;
            this.cancelButton.Enabled = false;
            this.startButton.Enabled = true;
            this.loadButton.Enabled = true;
            this.writeButton.Enabled = true;
            this.ConnectFlankToGUI();
            // Overrides the unconditional enable above: Save is only available while at least one
            // trigger key exists.
            this.writeButton.Enabled = (this.flankData.Count > 0);
            this.UnFilter();
        }

        /// <summary>
        /// A Switch is recorded with its current SwitchState as the required state and Wish false;
        /// a Track replaces the trigger, and if that track already has entries the list narrows to
        /// them.
        /// </summary>
        public void PassObject(object obj)
        {
            if (this.ActiveFlank != null)
            {
                if (obj is Switch)
                {
                    this.ActiveFlank.AddSwitch(obj as Switch, (obj as Switch).SwitchState, false);
                }
                if (obj is Track)
                {
                    this.ActiveFlank.Trigger = (Track)obj;
                    if (this.flankData.ContainsKey(this.ActiveFlank.Trigger))
                    {
                        this.Filter();
                    }
                }
                this.addButton.Enabled = this.Valid();
                this.ConnectFlankToGUI();
            }
        }

        /// <summary>
        /// With no active flank the label resets to "--". With a flank but no trigger yet, the
        /// label keeps its previous text while the switch list is rebuilt from ActiveFlank.Text.
        /// </summary>
        private void ConnectFlankToGUI()
        {
            if (this.ActiveFlank == null)
            {
                this.occLabel.Text = "--";
                this.currentBox.Items.Clear();
                return;
            }
            if (this.ActiveFlank.Trigger != null)
            {
                this.occLabel.Text = this.ActiveFlank.Trigger.Description;
            }
            this.currentBox.Items.Clear();
            this.currentBox.Items.AddRange(this.ActiveFlank.Text);
        }

        /// <summary>
        /// A flank is storable only with a trigger and at least one switch.
        /// </summary>
        private bool Valid()
        {
            bool result = false;
            if (this.ActiveFlank != null && this.ActiveFlank.Trigger != null && this.ActiveFlank.Count > 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The ToString texts put here are what filterBox_SelectedIndexChanged later uses to find
        /// the matching Flank.
        /// </summary>
        private void UnFilter()
        {
            this.filterBox.Items.Clear();
            foreach (KeyValuePair<Track, List<Flank>> current in this.flankData)
            {
                foreach (Flank current2 in current.Value)
                {
                    this.filterBox.Items.Add(current2.ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing without an active trigger. Otherwise shows that trigger's entries plus a
        /// count of the rest.
        /// </summary>
        private void Filter()
        {
            if (this.ActiveFlank != null && this.ActiveFlank.Trigger != null)
            {
                this.filterBox.Items.Clear();
                if (this.flankData.ContainsKey(this.ActiveFlank.Trigger) && this.flankData[this.ActiveFlank.Trigger] != null)
                {
                    string[] array = new string[this.flankData[this.ActiveFlank.Trigger].Count];
                    List<Flank> list = this.flankData[this.ActiveFlank.Trigger];
                    for (int i = 0; i < list.Count; i++)
                    {
                        array[i] = list[i].ToString();
                    }
                    this.filterBox.Items.AddRange(array);
                    // Entries belonging to other triggers, e.g. Count 5 with 2 here gives 3, shown
                    // as " -- 3 Entries Omitted --"; exactly 1 gives "Entry".
                    int num = this.Count - list.Count;
                    if (num > 0)
                    {
                        this.filterBox.Items.Add("");
                        this.filterBox.Items.Add(string.Concat(new string[]
						{
							" -- ",
							num.ToString(),
							" Entr",
							(num == 1) ? "y" : "ies",
							" Omitted --"
						}));
                    }
                }
            }
        }

        /// <summary>
        /// Writes FlankList, then Trigger (Name), then Flank (hash), then Switch (id, Name, Wish)
        /// elements. Triggers whose list is empty still produce an empty Trigger element.
        /// </summary>
        private void Save(string filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };
            XmlWriter xmlWriter = XmlWriter.Create(filename, settings);
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("FlankList");
            foreach (KeyValuePair<Track, List<Flank>> current in this.flankData)
            {
                xmlWriter.WriteStartElement("Trigger");
                xmlWriter.WriteAttributeString("Name", current.Key.Description);
                foreach (Flank current2 in current.Value)
                {
                    xmlWriter.WriteStartElement("Flank");
                    xmlWriter.WriteAttributeString("hash", current2.Hash);
                    for (int i = 0; i < current2.Count; i++)
                    {
                        xmlWriter.WriteStartElement("Switch");
                        xmlWriter.WriteAttributeString("id", current2[i].Item.Number.ToString());
                        xmlWriter.WriteAttributeString("Name", current2[i].Item.Description);
                        xmlWriter.WriteAttributeString("Wish", current2[i].Wish.ToString());
                        // The required state goes in as the element text in its integer form.
                        xmlWriter.WriteString(Convert.ToInt32(current2[i].RequiredState).ToString());
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }

        /// <summary>
        /// Nothing is written if the dialog is cancelled.
        /// </summary>
        private void writeButton_Click(object sender, EventArgs e)
        {
            if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.Save(this.saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// The removed entry is hidden. edited still refers to it afterwards, so a second click
        /// finds it no longer in the list and only hides it again.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            if (this.edited != null && this.flankData.ContainsKey(this.edited.Trigger))
            {
                List<Flank> list = this.flankData[this.edited.Trigger];
                if (list.Contains(this.edited))
                {
                    list.Remove(this.edited);
                }
                this.edited.Hide();
            }
            this.UnFilter();
            this.writeButton.Enabled = (this.flankData.Count > 0);
        }

        /// <summary>
        /// Load's return value is reported as duplicates ignored, and the number added is measured
        /// from Count before and after. Example: 4 before, 7 after, Load returns 2 gives "Added 3
        /// entries. 2 duplicate entries were ignored." The message only appears when the return
        /// value is above zero.
        /// </summary>
        private void loadButton_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {
                int count = this.Count;
                int num = FlankList.Load(this.openFileDialog.FileName, this.flankData, this.sim);
                int count2 = this.Count;
                int num2 = count2 - count;
                if (num > 0)
                {
                    MessageBox.Show(string.Concat(new string[]
					{
						"Added ",
						num2.ToString(),
						" entr",
						(num2 == 1) ? "y. " : "ies. ",
						num.ToString(),
						" duplicate entr",
						(num == 1) ? "y was ignored." : "ies were ignored."
					}), "Flanking Protection Entries Added", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            this.UnFilter();
            this.writeButton.Enabled = (this.flankData.Count > 0);
        }

        /// <summary>
        /// When the lookup returns null, nothing is shown or hidden and Remove keeps its current
        /// state.
        /// </summary>
        private void filterBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.filterBox.SelectedItem == null)
            {
                return;
            }
            this.edited = Sim.FlankWithString(this.filterBox.SelectedItem.ToString(), this.flankData);
            if (this.edited != null)
            {
                this.removeButton.Enabled = true;
                if (this.previousEdit != null)
                {
                    this.previousEdit.Hide();
                }
                this.previousEdit = this.edited;
                this.edited.Show();
            }
        }

        /// <summary>
        /// KeyPreview is set, so the form sees the space key first. If Start is enabled, the key
        /// repeats startButton_Click; otherwise, if Clear is enabled, it repeats
        /// cancelButton_Click.
        /// </summary>
        private void FlankDesigner_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                if (this.startButton.Enabled)
                {
                    this.cancelButton.Enabled = true;
                    this.startButton.Enabled = false;
                    this.writeButton.Enabled = false;
                    this.loadButton.Enabled = false;
                    this.ActiveFlank = new Flank();
                    return;
                }
                if (this.cancelButton.Enabled)
                {
                    this.ActiveFlank = null;
                    this.addButton.Enabled = false;
                    this.ConnectFlankToGUI();
                    this.startButton.Enabled = true;
                    this.cancelButton.Enabled = false;
                    this.writeButton.Enabled = true;
                    this.loadButton.Enabled = true;
                    this.UnFilter();
                }
            }
        }

        /// <summary>
        /// Hides the selected entry so it does not stay shown after the designer closes.
        /// </summary>
        private void FlankDesigner_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.edited != null)
            {
                this.edited.Hide();
            }
        }

        /// <summary>
        /// Clicking a requirement flips its Wish flag. The item is found by the text before the
        /// first ':' of the clicked line, which relies on Flank.Text lines starting with the item
        /// name and a colon.
        /// </summary>
        private void currentBox_Click(object sender, EventArgs e)
        {
            if (this.currentBox.SelectedItem == null || this.activeFlank == null)
            {
                return;
            }
            string text = this.currentBox.SelectedItem.ToString();
            FlankItem flankItem = this.activeFlank.WithName(text.Substring(0, text.IndexOf(":")));
            flankItem.Wish = !flankItem.Wish;
            this.ConnectFlankToGUI();
        }

        private void currentBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handler for the "Clear highlight" button: hides the last shown entry. previousEdit keeps
        /// its reference, so the next selection hides it again harmlessly.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (this.edited != null)
            {
                this.removeButton.Enabled = true;
                if (this.previousEdit != null)
                {
                    this.previousEdit.Hide();
                }
            }
        }

        /// <summary>
        /// Releases the designer-created component container before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the click, selection, key and closing handlers. Add,
        /// Save, Clear and Remove start disabled, so only Start and Load are usable on first
        /// display.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.occLabel = new Label();
            this.currentBox = new ListBox();
            this.addButton = new Button();
            this.loadButton = new Button();
            this.writeButton = new Button();
            this.cancelButton = new Button();
            this.startButton = new Button();
            this.removeButton = new Button();
            this.filterBox = new ListBox();
            this.saveFileDialog = new SaveFileDialog();
            this.openFileDialog = new OpenFileDialog();
            this.FlankClearHighlight = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 78);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Occ Light:";
            this.occLabel.AutoSize = true;
            this.occLabel.Location = new Point(71, 78);
            this.occLabel.Name = "occLabel";
            this.occLabel.Size = new Size(13, 13);
            this.occLabel.TabIndex = 2;
            this.occLabel.Text = "--";
            this.currentBox.FormattingEnabled = true;
            this.currentBox.Location = new Point(12, 93);
            this.currentBox.Name = "currentBox";
            this.currentBox.Size = new Size(158, 199);
            this.currentBox.TabIndex = 3;
            this.currentBox.SelectedIndexChanged += new EventHandler(this.currentBox_SelectedIndexChanged);
            this.currentBox.Click += new EventHandler(this.currentBox_Click);
            this.addButton.Enabled = false;
            this.addButton.Image = (Image)Resources.@add;
            this.addButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.addButton.Location = new Point(204, 178);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(54, 30);
            this.addButton.TabIndex = 4;
            this.addButton.Text = "Add";
            this.addButton.TextAlign = ContentAlignment.MiddleRight;
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            this.loadButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.loadButton.Image = (Image)Resources.folder_page;
            this.loadButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.loadButton.Location = new Point(489, 12);
            this.loadButton.Name = "loadButton";
            this.loadButton.Size = new Size(61, 32);
            this.loadButton.TabIndex = 10;
            this.loadButton.Text = "Load ";
            this.loadButton.TextAlign = ContentAlignment.MiddleRight;
            this.loadButton.UseVisualStyleBackColor = true;
            this.loadButton.Click += new EventHandler(this.loadButton_Click);
            this.writeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.writeButton.Enabled = false;
            this.writeButton.Image = (Image)Resources.disk;
            this.writeButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.writeButton.Location = new Point(556, 12);
            this.writeButton.Name = "writeButton";
            this.writeButton.Size = new Size(58, 32);
            this.writeButton.TabIndex = 9;
            this.writeButton.Text = "Save";
            this.writeButton.TextAlign = ContentAlignment.MiddleRight;
            this.writeButton.UseVisualStyleBackColor = true;
            this.writeButton.Click += new EventHandler(this.writeButton_Click);
            this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.cancelButton.Enabled = false;
            this.cancelButton.Image = (Image)Resources.cancel;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.Location = new Point(111, 309);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(59, 32);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "Clear";
            this.cancelButton.TextAlign = ContentAlignment.MiddleRight;
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.startButton.Image = (Image)Resources.arrow_right;
            this.startButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.startButton.Location = new Point(12, 12);
            this.startButton.Name = "startButton";
            this.startButton.Size = new Size(67, 32);
            this.startButton.TabIndex = 12;
            this.startButton.Text = "Start";
            this.startButton.TextAlign = ContentAlignment.MiddleRight;
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new EventHandler(this.startButton_Click);
            this.removeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.removeButton.Enabled = false;
            this.removeButton.Image = (Image)Resources.bin_closed;
            this.removeButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.removeButton.Location = new Point(540, 298);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new Size(74, 32);
            this.removeButton.TabIndex = 13;
            this.removeButton.Text = "Remove";
            this.removeButton.TextAlign = ContentAlignment.MiddleRight;
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            this.filterBox.FormattingEnabled = true;
            this.filterBox.Location = new Point(283, 54);
            this.filterBox.Name = "filterBox";
            this.filterBox.Size = new Size(331, 238);
            this.filterBox.TabIndex = 15;
            this.filterBox.SelectedIndexChanged += new EventHandler(this.filterBox_SelectedIndexChanged);
            this.saveFileDialog.DefaultExt = "xml";
            this.saveFileDialog.Filter = "XML Files|*.xml|All Files|*.*";
            this.openFileDialog.DefaultExt = "xml";
            this.openFileDialog.Filter = "XML|*.xml|All Files|*.*";
            this.openFileDialog.Title = "Select Flank Data";
            this.FlankClearHighlight.Location = new Point(320, 20);
            this.FlankClearHighlight.Name = "FlankClearHighlight";
            this.FlankClearHighlight.Size = new Size(108, 23);
            this.FlankClearHighlight.TabIndex = 16;
            this.FlankClearHighlight.Text = "Clear highlight";
            this.FlankClearHighlight.UseVisualStyleBackColor = true;
            this.FlankClearHighlight.Click += new EventHandler(this.button1_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(750, 353);
            base.Controls.Add(this.FlankClearHighlight);
            base.Controls.Add(this.filterBox);
            base.Controls.Add(this.removeButton);
            base.Controls.Add(this.startButton);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.loadButton);
            base.Controls.Add(this.writeButton);
            base.Controls.Add(this.addButton);
            base.Controls.Add(this.currentBox);
            base.Controls.Add(this.occLabel);
            base.Controls.Add(this.label1);
            this.KeyPreview = true;
            base.Name = "FlankDesigner";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FlankDesigner";
            this.TopMost = true;
            base.KeyPress += new KeyPressEventHandler(this.FlankDesigner_KeyPress);
            base.FormClosing += new FormClosingEventHandler(this.FlankDesigner_FormClosing);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
