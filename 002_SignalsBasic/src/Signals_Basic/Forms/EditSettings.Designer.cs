namespace Signals_Basic.Forms
{
	partial class EditSettings
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSettings));
			this.contentPanel = new System.Windows.Forms.Panel();
			this.delaysPanel = new System.Windows.Forms.Panel();
			this.label35 = new System.Windows.Forms.Label();
			this.label32 = new System.Windows.Forms.Label();
			this.longDelayBar = new System.Windows.Forms.TrackBar();
			this.label29 = new System.Windows.Forms.Label();
			this.mediumDelayBar = new System.Windows.Forms.TrackBar();
			this.label36 = new System.Windows.Forms.Label();
			this.shortDelayBar = new System.Windows.Forms.TrackBar();
			this.label39 = new System.Windows.Forms.Label();
			this.label40 = new System.Windows.Forms.Label();
			this.label42 = new System.Windows.Forms.Label();
			this.chanceDelaysBar = new System.Windows.Forms.TrackBar();
			this.label41 = new System.Windows.Forms.Label();
			this.occurrencesPanel = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label44 = new System.Windows.Forms.Label();
			this.label45 = new System.Windows.Forms.Label();
			this.label46 = new System.Windows.Forms.Label();
			this.weatherBar = new System.Windows.Forms.TrackBar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label47 = new System.Windows.Forms.Label();
			this.label48 = new System.Windows.Forms.Label();
			this.label49 = new System.Windows.Forms.Label();
			this.extraTrainsBar = new System.Windows.Forms.TrackBar();
			this.irregularitiesPanel = new System.Windows.Forms.Panel();
			this.label24 = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.irregularitiesBar = new System.Windows.Forms.TrackBar();
			this.stationDwellingPanel = new System.Windows.Forms.Panel();
			this.label21 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.stationDwellingBar = new System.Windows.Forms.TrackBar();
			this.switchGreasingPanel = new System.Windows.Forms.Panel();
			this.label15 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.switchGreasingBar = new System.Windows.Forms.TrackBar();
			this.engineeringWorksPanel = new System.Windows.Forms.Panel();
			this.label20 = new System.Windows.Forms.Label();
			this.label27 = new System.Windows.Forms.Label();
			this.label28 = new System.Windows.Forms.Label();
			this.engineeringWorksBar = new System.Windows.Forms.TrackBar();
			this.label16 = new System.Windows.Forms.Label();
			this.languagePanel = new System.Windows.Forms.Panel();
			this.label14 = new System.Windows.Forms.Label();
			this.languageCombo = new System.Windows.Forms.ComboBox();
			this.label19 = new System.Windows.Forms.Label();
			this.soundPanel = new System.Windows.Forms.Panel();
			this.test = new System.Windows.Forms.Button();
			this.label43 = new System.Windows.Forms.Label();
			this.DXSoundInfo = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.muteBox = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.volumeBar = new System.Windows.Forms.TrackBar();
			this.label7 = new System.Windows.Forms.Label();
			this.soundDevices = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.savingAndLoadingPanel = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.browseSaveLocation = new System.Windows.Forms.Button();
			this.savelocationBox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.startTimePanel = new System.Windows.Forms.Panel();
			this.dateTimeCalendar = new System.Windows.Forms.MonthCalendar();
			this.label5 = new System.Windows.Forms.Label();
			this.minuteUpDown = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.hourUpDown = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.simulationPanel = new System.Windows.Forms.Panel();
			this.timeTableGroupBox = new System.Windows.Forms.GroupBox();
			this.label50 = new System.Windows.Forms.Label();
			this.timeTablePathBrowse = new System.Windows.Forms.Button();
			this.timeTablePathBox = new System.Windows.Forms.TextBox();
			this.timetableAskWhileLoadingSimulation = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.timetableBrowse = new System.Windows.Forms.Button();
			this.timetableLocationBox = new System.Windows.Forms.TextBox();
			this.simulationShowSettingsCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.settingsTree = new System.Windows.Forms.TreeView();
			this.cancelButton = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.directoryEntry1 = new System.DirectoryServices.DirectoryEntry();
			this.contentPanel.SuspendLayout();
			this.delaysPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).BeginInit();
			this.occurrencesPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.weatherBar)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).BeginInit();
			this.irregularitiesPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).BeginInit();
			this.stationDwellingPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).BeginInit();
			this.switchGreasingPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).BeginInit();
			this.engineeringWorksPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).BeginInit();
			this.languagePanel.SuspendLayout();
			this.soundPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.volumeBar)).BeginInit();
			this.savingAndLoadingPanel.SuspendLayout();
			this.startTimePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.minuteUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hourUpDown)).BeginInit();
			this.simulationPanel.SuspendLayout();
			this.timeTableGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// contentPanel
			// 
			resources.ApplyResources(this.contentPanel, "contentPanel");
			this.contentPanel.Controls.Add(this.delaysPanel);
			this.contentPanel.Controls.Add(this.occurrencesPanel);
			this.contentPanel.Controls.Add(this.languagePanel);
			this.contentPanel.Controls.Add(this.soundPanel);
			this.contentPanel.Controls.Add(this.savingAndLoadingPanel);
			this.contentPanel.Controls.Add(this.startTimePanel);
			this.contentPanel.Controls.Add(this.simulationPanel);
			this.contentPanel.Name = "contentPanel";
			// 
			// delaysPanel
			// 
			this.delaysPanel.Controls.Add(this.label35);
			this.delaysPanel.Controls.Add(this.label32);
			this.delaysPanel.Controls.Add(this.longDelayBar);
			this.delaysPanel.Controls.Add(this.label29);
			this.delaysPanel.Controls.Add(this.mediumDelayBar);
			this.delaysPanel.Controls.Add(this.label36);
			this.delaysPanel.Controls.Add(this.shortDelayBar);
			this.delaysPanel.Controls.Add(this.label39);
			this.delaysPanel.Controls.Add(this.label40);
			this.delaysPanel.Controls.Add(this.label42);
			this.delaysPanel.Controls.Add(this.chanceDelaysBar);
			this.delaysPanel.Controls.Add(this.label41);
			resources.ApplyResources(this.delaysPanel, "delaysPanel");
			this.delaysPanel.Name = "delaysPanel";
			// 
			// label35
			// 
			resources.ApplyResources(this.label35, "label35");
			this.label35.Name = "label35";
			// 
			// label32
			// 
			resources.ApplyResources(this.label32, "label32");
			this.label32.Name = "label32";
			// 
			// longDelayBar
			// 
			this.longDelayBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.longDelayBar, "longDelayBar");
			this.longDelayBar.Maximum = 100;
			this.longDelayBar.Name = "longDelayBar";
			this.longDelayBar.SmallChange = 5;
			this.longDelayBar.TickFrequency = 5;
			this.longDelayBar.Value = 5;
			this.longDelayBar.ValueChanged += new System.EventHandler(this.longDelayBar_ValueChanged);
			// 
			// label29
			// 
			resources.ApplyResources(this.label29, "label29");
			this.label29.Name = "label29";
			// 
			// mediumDelayBar
			// 
			this.mediumDelayBar.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.mediumDelayBar, "mediumDelayBar");
			this.mediumDelayBar.Maximum = 100;
			this.mediumDelayBar.Name = "mediumDelayBar";
			this.mediumDelayBar.SmallChange = 5;
			this.mediumDelayBar.TickFrequency = 5;
			this.mediumDelayBar.Value = 30;
			this.mediumDelayBar.ValueChanged += new System.EventHandler(this.mediumDelayBar_ValueChanged);
			// 
			// label36
			// 
			resources.ApplyResources(this.label36, "label36");
			this.label36.Name = "label36";
			// 
			// shortDelayBar
			// 
			this.shortDelayBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.shortDelayBar, "shortDelayBar");
			this.shortDelayBar.Maximum = 100;
			this.shortDelayBar.Name = "shortDelayBar";
			this.shortDelayBar.SmallChange = 5;
			this.shortDelayBar.TickFrequency = 5;
			this.shortDelayBar.Value = 50;
			this.shortDelayBar.ValueChanged += new System.EventHandler(this.shortDelayBar_ValueChanged);
			// 
			// label39
			// 
			resources.ApplyResources(this.label39, "label39");
			this.label39.Name = "label39";
			// 
			// label40
			// 
			resources.ApplyResources(this.label40, "label40");
			this.label40.Name = "label40";
			// 
			// label42
			// 
			resources.ApplyResources(this.label42, "label42");
			this.label42.Name = "label42";
			// 
			// chanceDelaysBar
			// 
			this.chanceDelaysBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.chanceDelaysBar, "chanceDelaysBar");
			this.chanceDelaysBar.Maximum = 100;
			this.chanceDelaysBar.Name = "chanceDelaysBar";
			this.chanceDelaysBar.SmallChange = 5;
			this.chanceDelaysBar.TickFrequency = 5;
			this.chanceDelaysBar.ValueChanged += new System.EventHandler(this.chanceDelaysBar_ValueChanged);
			// 
			// label41
			// 
			resources.ApplyResources(this.label41, "label41");
			this.label41.Name = "label41";
			// 
			// occurrencesPanel
			// 
			this.occurrencesPanel.Controls.Add(this.panel1);
			this.occurrencesPanel.Controls.Add(this.panel2);
			this.occurrencesPanel.Controls.Add(this.irregularitiesPanel);
			this.occurrencesPanel.Controls.Add(this.stationDwellingPanel);
			this.occurrencesPanel.Controls.Add(this.switchGreasingPanel);
			this.occurrencesPanel.Controls.Add(this.engineeringWorksPanel);
			this.occurrencesPanel.Controls.Add(this.label16);
			resources.ApplyResources(this.occurrencesPanel, "occurrencesPanel");
			this.occurrencesPanel.Name = "occurrencesPanel";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label44);
			this.panel1.Controls.Add(this.label45);
			this.panel1.Controls.Add(this.label46);
			this.panel1.Controls.Add(this.weatherBar);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label44
			// 
			resources.ApplyResources(this.label44, "label44");
			this.label44.Name = "label44";
			// 
			// label45
			// 
			resources.ApplyResources(this.label45, "label45");
			this.label45.Name = "label45";
			// 
			// label46
			// 
			resources.ApplyResources(this.label46, "label46");
			this.label46.Name = "label46";
			// 
			// weatherBar
			// 
			this.weatherBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.weatherBar, "weatherBar");
			this.weatherBar.Maximum = 100;
			this.weatherBar.Name = "weatherBar";
			this.weatherBar.SmallChange = 5;
			this.weatherBar.TickFrequency = 5;
			this.weatherBar.ValueChanged += new System.EventHandler(this.weatherBar_ValueChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label47);
			this.panel2.Controls.Add(this.label48);
			this.panel2.Controls.Add(this.label49);
			this.panel2.Controls.Add(this.extraTrainsBar);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// label47
			// 
			resources.ApplyResources(this.label47, "label47");
			this.label47.Name = "label47";
			// 
			// label48
			// 
			resources.ApplyResources(this.label48, "label48");
			this.label48.Name = "label48";
			// 
			// label49
			// 
			resources.ApplyResources(this.label49, "label49");
			this.label49.Name = "label49";
			// 
			// extraTrainsBar
			// 
			this.extraTrainsBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.extraTrainsBar, "extraTrainsBar");
			this.extraTrainsBar.Maximum = 100;
			this.extraTrainsBar.Name = "extraTrainsBar";
			this.extraTrainsBar.SmallChange = 5;
			this.extraTrainsBar.TickFrequency = 5;
			this.extraTrainsBar.ValueChanged += new System.EventHandler(this.extraTrainsBar_ValueChanged);
			// 
			// irregularitiesPanel
			// 
			this.irregularitiesPanel.Controls.Add(this.label24);
			this.irregularitiesPanel.Controls.Add(this.label25);
			this.irregularitiesPanel.Controls.Add(this.label26);
			this.irregularitiesPanel.Controls.Add(this.irregularitiesBar);
			resources.ApplyResources(this.irregularitiesPanel, "irregularitiesPanel");
			this.irregularitiesPanel.Name = "irregularitiesPanel";
			// 
			// label24
			// 
			resources.ApplyResources(this.label24, "label24");
			this.label24.Name = "label24";
			// 
			// label25
			// 
			resources.ApplyResources(this.label25, "label25");
			this.label25.Name = "label25";
			// 
			// label26
			// 
			resources.ApplyResources(this.label26, "label26");
			this.label26.Name = "label26";
			// 
			// irregularitiesBar
			// 
			this.irregularitiesBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.irregularitiesBar, "irregularitiesBar");
			this.irregularitiesBar.Maximum = 100;
			this.irregularitiesBar.Name = "irregularitiesBar";
			this.irregularitiesBar.SmallChange = 5;
			this.irregularitiesBar.TickFrequency = 5;
			this.irregularitiesBar.ValueChanged += new System.EventHandler(this.irregularitiesBar_ValueChanged);
			// 
			// stationDwellingPanel
			// 
			this.stationDwellingPanel.Controls.Add(this.label21);
			this.stationDwellingPanel.Controls.Add(this.label22);
			this.stationDwellingPanel.Controls.Add(this.label23);
			this.stationDwellingPanel.Controls.Add(this.stationDwellingBar);
			resources.ApplyResources(this.stationDwellingPanel, "stationDwellingPanel");
			this.stationDwellingPanel.Name = "stationDwellingPanel";
			// 
			// label21
			// 
			resources.ApplyResources(this.label21, "label21");
			this.label21.Name = "label21";
			// 
			// label22
			// 
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			// 
			// label23
			// 
			resources.ApplyResources(this.label23, "label23");
			this.label23.Name = "label23";
			// 
			// stationDwellingBar
			// 
			this.stationDwellingBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.stationDwellingBar, "stationDwellingBar");
			this.stationDwellingBar.Maximum = 100;
			this.stationDwellingBar.Name = "stationDwellingBar";
			this.stationDwellingBar.SmallChange = 5;
			this.stationDwellingBar.TickFrequency = 5;
			this.stationDwellingBar.ValueChanged += new System.EventHandler(this.stationDwellingBar_ValueChanged);
			// 
			// switchGreasingPanel
			// 
			this.switchGreasingPanel.Controls.Add(this.label15);
			this.switchGreasingPanel.Controls.Add(this.label17);
			this.switchGreasingPanel.Controls.Add(this.label18);
			this.switchGreasingPanel.Controls.Add(this.switchGreasingBar);
			resources.ApplyResources(this.switchGreasingPanel, "switchGreasingPanel");
			this.switchGreasingPanel.Name = "switchGreasingPanel";
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// label18
			// 
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			// 
			// switchGreasingBar
			// 
			this.switchGreasingBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.switchGreasingBar, "switchGreasingBar");
			this.switchGreasingBar.Maximum = 100;
			this.switchGreasingBar.Name = "switchGreasingBar";
			this.switchGreasingBar.SmallChange = 5;
			this.switchGreasingBar.TickFrequency = 5;
			this.switchGreasingBar.ValueChanged += new System.EventHandler(this.switchGreasingBar_ValueChanged);
			// 
			// engineeringWorksPanel
			// 
			this.engineeringWorksPanel.Controls.Add(this.label20);
			this.engineeringWorksPanel.Controls.Add(this.label27);
			this.engineeringWorksPanel.Controls.Add(this.label28);
			this.engineeringWorksPanel.Controls.Add(this.engineeringWorksBar);
			resources.ApplyResources(this.engineeringWorksPanel, "engineeringWorksPanel");
			this.engineeringWorksPanel.Name = "engineeringWorksPanel";
			// 
			// label20
			// 
			resources.ApplyResources(this.label20, "label20");
			this.label20.Name = "label20";
			// 
			// label27
			// 
			resources.ApplyResources(this.label27, "label27");
			this.label27.Name = "label27";
			// 
			// label28
			// 
			resources.ApplyResources(this.label28, "label28");
			this.label28.Name = "label28";
			// 
			// engineeringWorksBar
			// 
			this.engineeringWorksBar.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.engineeringWorksBar, "engineeringWorksBar");
			this.engineeringWorksBar.Maximum = 100;
			this.engineeringWorksBar.Name = "engineeringWorksBar";
			this.engineeringWorksBar.SmallChange = 5;
			this.engineeringWorksBar.TickFrequency = 5;
			this.engineeringWorksBar.ValueChanged += new System.EventHandler(this.engineeringWorksBar_ValueChanged);
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			// 
			// languagePanel
			// 
			this.languagePanel.Controls.Add(this.label14);
			this.languagePanel.Controls.Add(this.languageCombo);
			this.languagePanel.Controls.Add(this.label19);
			resources.ApplyResources(this.languagePanel, "languagePanel");
			this.languagePanel.Name = "languagePanel";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// languageCombo
			// 
			this.languageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageCombo.FormattingEnabled = true;
			resources.ApplyResources(this.languageCombo, "languageCombo");
			this.languageCombo.Name = "languageCombo";
			this.languageCombo.SelectedIndexChanged += new System.EventHandler(this.languageCombo_SelectedIndexChanged);
			// 
			// label19
			// 
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			// 
			// soundPanel
			// 
			this.soundPanel.Controls.Add(this.test);
			this.soundPanel.Controls.Add(this.label43);
			this.soundPanel.Controls.Add(this.DXSoundInfo);
			this.soundPanel.Controls.Add(this.label13);
			this.soundPanel.Controls.Add(this.muteBox);
			this.soundPanel.Controls.Add(this.label12);
			this.soundPanel.Controls.Add(this.label11);
			this.soundPanel.Controls.Add(this.label10);
			this.soundPanel.Controls.Add(this.volumeBar);
			this.soundPanel.Controls.Add(this.label7);
			this.soundPanel.Controls.Add(this.soundDevices);
			this.soundPanel.Controls.Add(this.label9);
			resources.ApplyResources(this.soundPanel, "soundPanel");
			this.soundPanel.Name = "soundPanel";
			// 
			// test
			// 
			resources.ApplyResources(this.test, "test");
			this.test.Name = "test";
			this.test.UseVisualStyleBackColor = true;
			this.test.Click += new System.EventHandler(this.test_Click);
			// 
			// label43
			// 
			resources.ApplyResources(this.label43, "label43");
			this.label43.Name = "label43";
			// 
			// DXSoundInfo
			// 
			this.DXSoundInfo.BackColor = System.Drawing.SystemColors.Window;
			this.DXSoundInfo.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.DXSoundInfo, "DXSoundInfo");
			this.DXSoundInfo.Name = "DXSoundInfo";
			this.DXSoundInfo.ReadOnly = true;
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// muteBox
			// 
			resources.ApplyResources(this.muteBox, "muteBox");
			this.muteBox.Name = "muteBox";
			this.muteBox.UseVisualStyleBackColor = true;
			this.muteBox.CheckedChanged += new System.EventHandler(this.muteBox_CheckedChanged);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// volumeBar
			// 
			resources.ApplyResources(this.volumeBar, "volumeBar");
			this.volumeBar.Maximum = 100;
			this.volumeBar.Name = "volumeBar";
			this.volumeBar.TickFrequency = 10;
			this.volumeBar.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.volumeBar.ValueChanged += new System.EventHandler(this.volumeBar_ValueChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// soundDevices
			// 
			this.soundDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.soundDevices, "soundDevices");
			this.soundDevices.FormattingEnabled = true;
			this.soundDevices.Name = "soundDevices";
			this.soundDevices.SelectedIndexChanged += new System.EventHandler(this.soundDevices_SelectedIndexChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// savingAndLoadingPanel
			// 
			this.savingAndLoadingPanel.Controls.Add(this.label6);
			this.savingAndLoadingPanel.Controls.Add(this.browseSaveLocation);
			this.savingAndLoadingPanel.Controls.Add(this.savelocationBox);
			this.savingAndLoadingPanel.Controls.Add(this.label8);
			resources.ApplyResources(this.savingAndLoadingPanel, "savingAndLoadingPanel");
			this.savingAndLoadingPanel.Name = "savingAndLoadingPanel";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// browseSaveLocation
			// 
			resources.ApplyResources(this.browseSaveLocation, "browseSaveLocation");
			this.browseSaveLocation.Name = "browseSaveLocation";
			this.browseSaveLocation.UseVisualStyleBackColor = true;
			this.browseSaveLocation.Click += new System.EventHandler(this.browseSaveLocation_Click);
			// 
			// savelocationBox
			// 
			resources.ApplyResources(this.savelocationBox, "savelocationBox");
			this.savelocationBox.Name = "savelocationBox";
			this.savelocationBox.TextChanged += new System.EventHandler(this.savelocationBox_TextChanged);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// startTimePanel
			// 
			this.startTimePanel.Controls.Add(this.dateTimeCalendar);
			this.startTimePanel.Controls.Add(this.label5);
			this.startTimePanel.Controls.Add(this.minuteUpDown);
			this.startTimePanel.Controls.Add(this.label3);
			this.startTimePanel.Controls.Add(this.hourUpDown);
			this.startTimePanel.Controls.Add(this.label4);
			resources.ApplyResources(this.startTimePanel, "startTimePanel");
			this.startTimePanel.Name = "startTimePanel";
			// 
			// dateTimeCalendar
			// 
			resources.ApplyResources(this.dateTimeCalendar, "dateTimeCalendar");
			this.dateTimeCalendar.Name = "dateTimeCalendar";
			this.dateTimeCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dateTimeCalendar_DateChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// minuteUpDown
			// 
			resources.ApplyResources(this.minuteUpDown, "minuteUpDown");
			this.minuteUpDown.Name = "minuteUpDown";
			this.minuteUpDown.ValueChanged += new System.EventHandler(this.minuteUpDown_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// hourUpDown
			// 
			resources.ApplyResources(this.hourUpDown, "hourUpDown");
			this.hourUpDown.Name = "hourUpDown";
			this.hourUpDown.ValueChanged += new System.EventHandler(this.hourUpDown_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// simulationPanel
			// 
			this.simulationPanel.Controls.Add(this.timeTableGroupBox);
			this.simulationPanel.Controls.Add(this.simulationShowSettingsCheckBox);
			this.simulationPanel.Controls.Add(this.label1);
			resources.ApplyResources(this.simulationPanel, "simulationPanel");
			this.simulationPanel.Name = "simulationPanel";
			// 
			// timeTableGroupBox
			// 
			this.timeTableGroupBox.Controls.Add(this.label50);
			this.timeTableGroupBox.Controls.Add(this.timeTablePathBrowse);
			this.timeTableGroupBox.Controls.Add(this.timeTablePathBox);
			this.timeTableGroupBox.Controls.Add(this.timetableAskWhileLoadingSimulation);
			this.timeTableGroupBox.Controls.Add(this.label2);
			this.timeTableGroupBox.Controls.Add(this.timetableBrowse);
			this.timeTableGroupBox.Controls.Add(this.timetableLocationBox);
			resources.ApplyResources(this.timeTableGroupBox, "timeTableGroupBox");
			this.timeTableGroupBox.Name = "timeTableGroupBox";
			this.timeTableGroupBox.TabStop = false;
			// 
			// label50
			// 
			resources.ApplyResources(this.label50, "label50");
			this.label50.Name = "label50";
			// 
			// timeTablePathBrowse
			// 
			resources.ApplyResources(this.timeTablePathBrowse, "timeTablePathBrowse");
			this.timeTablePathBrowse.Name = "timeTablePathBrowse";
			this.timeTablePathBrowse.UseVisualStyleBackColor = true;
			this.timeTablePathBrowse.Click += new System.EventHandler(this.timeTablePathBrowse_Click);
			// 
			// timeTablePathBox
			// 
			resources.ApplyResources(this.timeTablePathBox, "timeTablePathBox");
			this.timeTablePathBox.Name = "timeTablePathBox";
			this.timeTablePathBox.TextChanged += new System.EventHandler(this.timeTablePathBox_TextChanged);
			// 
			// timetableAskWhileLoadingSimulation
			// 
			resources.ApplyResources(this.timetableAskWhileLoadingSimulation, "timetableAskWhileLoadingSimulation");
			this.timetableAskWhileLoadingSimulation.Name = "timetableAskWhileLoadingSimulation";
			this.timetableAskWhileLoadingSimulation.UseVisualStyleBackColor = true;
			this.timetableAskWhileLoadingSimulation.CheckedChanged += new System.EventHandler(this.timetableAskWhileLoadingSimulation_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// timetableBrowse
			// 
			resources.ApplyResources(this.timetableBrowse, "timetableBrowse");
			this.timetableBrowse.Name = "timetableBrowse";
			this.timetableBrowse.UseVisualStyleBackColor = true;
			this.timetableBrowse.Click += new System.EventHandler(this.timetableBrowse_Click);
			// 
			// timetableLocationBox
			// 
			resources.ApplyResources(this.timetableLocationBox, "timetableLocationBox");
			this.timetableLocationBox.Name = "timetableLocationBox";
			this.timetableLocationBox.TextChanged += new System.EventHandler(this.timetableLocationBox_TextChanged);
			// 
			// simulationShowSettingsCheckBox
			// 
			resources.ApplyResources(this.simulationShowSettingsCheckBox, "simulationShowSettingsCheckBox");
			this.simulationShowSettingsCheckBox.Name = "simulationShowSettingsCheckBox";
			this.simulationShowSettingsCheckBox.UseVisualStyleBackColor = true;
			this.simulationShowSettingsCheckBox.CheckedChanged += new System.EventHandler(this.simulationShowSettingsCheckBox_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// settingsTree
			// 
			resources.ApplyResources(this.settingsTree, "settingsTree");
			this.settingsTree.Name = "settingsTree";
			this.settingsTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
				((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes"))),
				((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes1"))),
				((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes2"))),
				((System.Windows.Forms.TreeNode)(resources.GetObject("settingsTree.Nodes3")))});
			this.settingsTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.settingsTree_MouseClick);
			this.settingsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.settingsTree_AfterSelect);
			this.settingsTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.settingsTree_BeforeSelect);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// EditSettings
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.settingsTree);
			this.Controls.Add(this.contentPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditSettings";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.EditSettings_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditSettings_FormClosing);
			this.contentPanel.ResumeLayout(false);
			this.delaysPanel.ResumeLayout(false);
			this.delaysPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.longDelayBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mediumDelayBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.shortDelayBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chanceDelaysBar)).EndInit();
			this.occurrencesPanel.ResumeLayout(false);
			this.occurrencesPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.weatherBar)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.extraTrainsBar)).EndInit();
			this.irregularitiesPanel.ResumeLayout(false);
			this.irregularitiesPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.irregularitiesBar)).EndInit();
			this.stationDwellingPanel.ResumeLayout(false);
			this.stationDwellingPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.stationDwellingBar)).EndInit();
			this.switchGreasingPanel.ResumeLayout(false);
			this.switchGreasingPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.switchGreasingBar)).EndInit();
			this.engineeringWorksPanel.ResumeLayout(false);
			this.engineeringWorksPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.engineeringWorksBar)).EndInit();
			this.languagePanel.ResumeLayout(false);
			this.languagePanel.PerformLayout();
			this.soundPanel.ResumeLayout(false);
			this.soundPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.volumeBar)).EndInit();
			this.savingAndLoadingPanel.ResumeLayout(false);
			this.savingAndLoadingPanel.PerformLayout();
			this.startTimePanel.ResumeLayout(false);
			this.startTimePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.minuteUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.hourUpDown)).EndInit();
			this.simulationPanel.ResumeLayout(false);
			this.simulationPanel.PerformLayout();
			this.timeTableGroupBox.ResumeLayout(false);
			this.timeTableGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Panel contentPanel;
		private System.Windows.Forms.TreeView settingsTree;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel simulationPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox simulationShowSettingsCheckBox;
		private System.Windows.Forms.GroupBox timeTableGroupBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button timetableBrowse;
		private System.Windows.Forms.TextBox timetableLocationBox;
		private System.Windows.Forms.Panel startTimePanel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown minuteUpDown;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown hourUpDown;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel soundPanel;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Panel savingAndLoadingPanel;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button browseSaveLocation;
		private System.Windows.Forms.TextBox savelocationBox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.MonthCalendar dateTimeCalendar;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TrackBar volumeBar;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox soundDevices;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.CheckBox muteBox;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Panel languagePanel;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.ComboBox languageCombo;
		private System.Windows.Forms.Panel occurrencesPanel;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Panel irregularitiesPanel;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.TrackBar irregularitiesBar;
		private System.Windows.Forms.Panel stationDwellingPanel;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.TrackBar stationDwellingBar;
		private System.Windows.Forms.Panel switchGreasingPanel;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TrackBar switchGreasingBar;
		private System.Windows.Forms.Panel engineeringWorksPanel;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.TrackBar engineeringWorksBar;
		private System.Windows.Forms.Panel delaysPanel;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.TrackBar longDelayBar;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.TrackBar mediumDelayBar;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.TrackBar shortDelayBar;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.TrackBar chanceDelaysBar;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.CheckBox timetableAskWhileLoadingSimulation;
		private System.DirectoryServices.DirectoryEntry directoryEntry1;
		private System.Windows.Forms.TextBox DXSoundInfo;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.Button test;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.TrackBar weatherBar;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label47;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.Label label49;
		private System.Windows.Forms.TrackBar extraTrainsBar;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.Button timeTablePathBrowse;
		private System.Windows.Forms.TextBox timeTablePathBox;
	}
}
