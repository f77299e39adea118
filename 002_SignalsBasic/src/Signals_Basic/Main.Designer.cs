namespace Signals_Basic
{
    partial class Main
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.designMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.routesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itemLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.simulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spawnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.upcomingTrainsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.plannedEngineeringWorksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenaryControlsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.volumeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.designToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.routesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flankingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.viewDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.simulationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.routesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.switchesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startButtonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchkeysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tracksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blocksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.announcementButtonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenaryGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.catenarySUPERGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.consoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conversationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trainWaitingAtSignalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourRequestAltTrackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourNotifiesOfDelayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbouToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.neighbourRequestsDirChangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.greaserRequestsSwitchThrownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.requestStartOfPossessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyEndOfPossessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.requestStartOfCatenaryEarthingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyEndOfCatenaryEarthingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trackProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.severeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.warningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acceptableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.speedLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.spacer = new System.Windows.Forms.ToolStripStatusLabel();
            this.salaryLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.blinkTimer = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // designMenu
            // 
            this.designMenu.AccessibleDescription = null;
            this.designMenu.AccessibleName = null;
            resources.ApplyResources(this.designMenu, "designMenu");
            this.designMenu.BackgroundImage = null;
            this.designMenu.Name = "designMenu";
            this.designMenu.ShortcutKeyDisplayString = null;
            // 
            // routesMenu
            // 
            this.routesMenu.AccessibleDescription = null;
            this.routesMenu.AccessibleName = null;
            resources.ApplyResources(this.routesMenu, "routesMenu");
            this.routesMenu.BackgroundImage = null;
            this.routesMenu.Name = "routesMenu";
            this.routesMenu.ShortcutKeyDisplayString = null;
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.AccessibleDescription = null;
            this.editToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            this.editToolStripMenuItem.BackgroundImage = null;
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.AccessibleDescription = null;
            this.settingsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
            this.settingsToolStripMenuItem.BackgroundImage = null;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // itemLabel
            // 
            this.itemLabel.AccessibleDescription = null;
            this.itemLabel.AccessibleName = null;
            resources.ApplyResources(this.itemLabel, "itemLabel");
            this.itemLabel.BackColor = System.Drawing.Color.Transparent;
            this.itemLabel.BackgroundImage = null;
            this.itemLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.itemLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.itemLabel.MergeIndex = 1;
            this.itemLabel.Name = "itemLabel";
            // 
            // menuStrip1
            // 
            this.menuStrip1.AccessibleDescription = null;
            this.menuStrip1.AccessibleName = null;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.BackgroundImage = null;
            this.menuStrip1.Font = null;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simulationToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.editToolStripMenuItem1,
            this.designToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // simulationToolStripMenuItem
            // 
            this.simulationToolStripMenuItem.AccessibleDescription = null;
            this.simulationToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.simulationToolStripMenuItem, "simulationToolStripMenuItem");
            this.simulationToolStripMenuItem.BackgroundImage = null;
            this.simulationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pauseToolStripMenuItem,
            this.spawnToolStripMenuItem,
            this.toolStripMenuItem3,
            this.newToolStripMenuItem,
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripMenuItem4,
            this.closeToolStripMenuItem});
            this.simulationToolStripMenuItem.Name = "simulationToolStripMenuItem";
            this.simulationToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // pauseToolStripMenuItem
            // 
            this.pauseToolStripMenuItem.AccessibleDescription = null;
            this.pauseToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.pauseToolStripMenuItem, "pauseToolStripMenuItem");
            this.pauseToolStripMenuItem.BackgroundImage = null;
            this.pauseToolStripMenuItem.Name = "pauseToolStripMenuItem";
            this.pauseToolStripMenuItem.Click += new System.EventHandler(this.pauseToolStripMenuItem_Click);
            // 
            // spawnToolStripMenuItem
            // 
            this.spawnToolStripMenuItem.AccessibleDescription = null;
            this.spawnToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.spawnToolStripMenuItem, "spawnToolStripMenuItem");
            this.spawnToolStripMenuItem.BackgroundImage = null;
            this.spawnToolStripMenuItem.Name = "spawnToolStripMenuItem";
            this.spawnToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.spawnToolStripMenuItem.Click += new System.EventHandler(this.spawnToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.AccessibleDescription = null;
            this.toolStripMenuItem3.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.AccessibleDescription = null;
            this.newToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
            this.newToolStripMenuItem.BackgroundImage = null;
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.AccessibleDescription = null;
            this.loadToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.BackgroundImage = null;
            this.loadToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.folder_page1;
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.AccessibleDescription = null;
            this.saveToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.BackgroundImage = null;
            this.saveToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.disk;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.AccessibleDescription = null;
            this.toolStripMenuItem4.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.AccessibleDescription = null;
            this.closeToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.closeToolStripMenuItem, "closeToolStripMenuItem");
            this.closeToolStripMenuItem.BackgroundImage = null;
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.AccessibleDescription = null;
            this.viewToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            this.viewToolStripMenuItem.BackgroundImage = null;
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.notebookToolStripMenuItem,
            this.toolStripMenuItem2,
            this.upcomingTrainsToolStripMenuItem1,
            this.plannedEngineeringWorksToolStripMenuItem,
            this.catenaryControlsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // notebookToolStripMenuItem
            // 
            this.notebookToolStripMenuItem.AccessibleDescription = null;
            this.notebookToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.notebookToolStripMenuItem, "notebookToolStripMenuItem");
            this.notebookToolStripMenuItem.BackgroundImage = null;
            this.notebookToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.book_open;
            this.notebookToolStripMenuItem.Name = "notebookToolStripMenuItem";
            this.notebookToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.notebookToolStripMenuItem.Click += new System.EventHandler(this.notebookToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.AccessibleDescription = null;
            this.toolStripMenuItem2.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.BackgroundImage = null;
            this.toolStripMenuItem2.Image = global::Signals_Basic.Properties.Resources.money;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.ShortcutKeyDisplayString = null;
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // upcomingTrainsToolStripMenuItem1
            // 
            this.upcomingTrainsToolStripMenuItem1.AccessibleDescription = null;
            this.upcomingTrainsToolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.upcomingTrainsToolStripMenuItem1, "upcomingTrainsToolStripMenuItem1");
            this.upcomingTrainsToolStripMenuItem1.BackgroundImage = null;
            this.upcomingTrainsToolStripMenuItem1.Name = "upcomingTrainsToolStripMenuItem1";
            this.upcomingTrainsToolStripMenuItem1.ShortcutKeyDisplayString = null;
            this.upcomingTrainsToolStripMenuItem1.Click += new System.EventHandler(this.upcomingTrainsToolStripMenuItem1_Click);
            // 
            // plannedEngineeringWorksToolStripMenuItem
            // 
            this.plannedEngineeringWorksToolStripMenuItem.AccessibleDescription = null;
            this.plannedEngineeringWorksToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.plannedEngineeringWorksToolStripMenuItem, "plannedEngineeringWorksToolStripMenuItem");
            this.plannedEngineeringWorksToolStripMenuItem.BackgroundImage = null;
            this.plannedEngineeringWorksToolStripMenuItem.Name = "plannedEngineeringWorksToolStripMenuItem";
            this.plannedEngineeringWorksToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.plannedEngineeringWorksToolStripMenuItem.Click += new System.EventHandler(this.plannedEngineeringWorksToolStripMenuItem_Click);
            // 
            // catenaryControlsToolStripMenuItem
            // 
            this.catenaryControlsToolStripMenuItem.AccessibleDescription = null;
            this.catenaryControlsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.catenaryControlsToolStripMenuItem, "catenaryControlsToolStripMenuItem");
            this.catenaryControlsToolStripMenuItem.BackgroundImage = null;
            this.catenaryControlsToolStripMenuItem.Name = "catenaryControlsToolStripMenuItem";
            this.catenaryControlsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.catenaryControlsToolStripMenuItem.Click += new System.EventHandler(this.catenaryControlsToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem1
            // 
            this.editToolStripMenuItem1.AccessibleDescription = null;
            this.editToolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.editToolStripMenuItem1, "editToolStripMenuItem1");
            this.editToolStripMenuItem1.BackgroundImage = null;
            this.editToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem1,
            this.volumeToolStripMenuItem});
            this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
            this.editToolStripMenuItem1.ShortcutKeyDisplayString = null;
            // 
            // settingsToolStripMenuItem1
            // 
            this.settingsToolStripMenuItem1.AccessibleDescription = null;
            this.settingsToolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.settingsToolStripMenuItem1, "settingsToolStripMenuItem1");
            this.settingsToolStripMenuItem1.BackgroundImage = null;
            this.settingsToolStripMenuItem1.Image = global::Signals_Basic.Properties.Resources.cog;
            this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            this.settingsToolStripMenuItem1.ShortcutKeyDisplayString = null;
            this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.settingsToolStripMenuItem1_Click);
            // 
            // volumeToolStripMenuItem
            // 
            this.volumeToolStripMenuItem.AccessibleDescription = null;
            this.volumeToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.volumeToolStripMenuItem, "volumeToolStripMenuItem");
            this.volumeToolStripMenuItem.BackgroundImage = null;
            this.volumeToolStripMenuItem.Name = "volumeToolStripMenuItem";
            this.volumeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.volumeToolStripMenuItem.Click += new System.EventHandler(this.volumeToolStripMenuItem_Click);
            // 
            // designToolStripMenuItem
            // 
            this.designToolStripMenuItem.AccessibleDescription = null;
            this.designToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.designToolStripMenuItem, "designToolStripMenuItem");
            this.designToolStripMenuItem.BackgroundImage = null;
            this.designToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.routesToolStripMenuItem,
            this.flankingToolStripMenuItem,
            this.toolStripMenuItem5,
            this.viewDataToolStripMenuItem,
            this.consoleToolStripMenuItem,
            this.conversationsToolStripMenuItem,
            this.trackProfilesToolStripMenuItem,
            this.toolStripMenuItem6});
            this.designToolStripMenuItem.Name = "designToolStripMenuItem";
            this.designToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // routesToolStripMenuItem
            // 
            this.routesToolStripMenuItem.AccessibleDescription = null;
            this.routesToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.routesToolStripMenuItem, "routesToolStripMenuItem");
            this.routesToolStripMenuItem.BackgroundImage = null;
            this.routesToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.arrow_switch;
            this.routesToolStripMenuItem.Name = "routesToolStripMenuItem";
            this.routesToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.routesToolStripMenuItem.Click += new System.EventHandler(this.routesToolStripMenuItem_Click);
            // 
            // flankingToolStripMenuItem
            // 
            this.flankingToolStripMenuItem.AccessibleDescription = null;
            this.flankingToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.flankingToolStripMenuItem, "flankingToolStripMenuItem");
            this.flankingToolStripMenuItem.BackgroundImage = null;
            this.flankingToolStripMenuItem.Name = "flankingToolStripMenuItem";
            this.flankingToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.flankingToolStripMenuItem.Click += new System.EventHandler(this.flankingToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.AccessibleDescription = null;
            this.toolStripMenuItem5.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            // 
            // viewDataToolStripMenuItem
            // 
            this.viewDataToolStripMenuItem.AccessibleDescription = null;
            this.viewDataToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.viewDataToolStripMenuItem, "viewDataToolStripMenuItem");
            this.viewDataToolStripMenuItem.BackgroundImage = null;
            this.viewDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simulationToolStripMenuItem1,
            this.routesToolStripMenuItem1,
            this.switchesToolStripMenuItem,
            this.startButtonsToolStripMenuItem,
            this.switchkeysToolStripMenuItem,
            this.tracksToolStripMenuItem,
            this.blocksToolStripMenuItem,
            this.announcementButtonsToolStripMenuItem,
            this.catenaryGroupsToolStripMenuItem,
            this.catenarySUPERGroupsToolStripMenuItem});
            this.viewDataToolStripMenuItem.Name = "viewDataToolStripMenuItem";
            this.viewDataToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // simulationToolStripMenuItem1
            // 
            this.simulationToolStripMenuItem1.AccessibleDescription = null;
            this.simulationToolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.simulationToolStripMenuItem1, "simulationToolStripMenuItem1");
            this.simulationToolStripMenuItem1.BackgroundImage = null;
            this.simulationToolStripMenuItem1.Name = "simulationToolStripMenuItem1";
            this.simulationToolStripMenuItem1.ShortcutKeyDisplayString = null;
            this.simulationToolStripMenuItem1.Click += new System.EventHandler(this.simulationToolStripMenuItem1_Click);
            // 
            // routesToolStripMenuItem1
            // 
            this.routesToolStripMenuItem1.AccessibleDescription = null;
            this.routesToolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.routesToolStripMenuItem1, "routesToolStripMenuItem1");
            this.routesToolStripMenuItem1.BackgroundImage = null;
            this.routesToolStripMenuItem1.Name = "routesToolStripMenuItem1";
            this.routesToolStripMenuItem1.ShortcutKeyDisplayString = null;
            this.routesToolStripMenuItem1.Click += new System.EventHandler(this.routesToolStripMenuItem1_Click);
            // 
            // switchesToolStripMenuItem
            // 
            this.switchesToolStripMenuItem.AccessibleDescription = null;
            this.switchesToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.switchesToolStripMenuItem, "switchesToolStripMenuItem");
            this.switchesToolStripMenuItem.BackgroundImage = null;
            this.switchesToolStripMenuItem.Name = "switchesToolStripMenuItem";
            this.switchesToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.switchesToolStripMenuItem.Click += new System.EventHandler(this.switchesToolStripMenuItem_Click);
            // 
            // startButtonsToolStripMenuItem
            // 
            this.startButtonsToolStripMenuItem.AccessibleDescription = null;
            this.startButtonsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.startButtonsToolStripMenuItem, "startButtonsToolStripMenuItem");
            this.startButtonsToolStripMenuItem.BackgroundImage = null;
            this.startButtonsToolStripMenuItem.Name = "startButtonsToolStripMenuItem";
            this.startButtonsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.startButtonsToolStripMenuItem.Click += new System.EventHandler(this.startButtonsToolStripMenuItem_Click);
            // 
            // switchkeysToolStripMenuItem
            // 
            this.switchkeysToolStripMenuItem.AccessibleDescription = null;
            this.switchkeysToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.switchkeysToolStripMenuItem, "switchkeysToolStripMenuItem");
            this.switchkeysToolStripMenuItem.BackgroundImage = null;
            this.switchkeysToolStripMenuItem.Name = "switchkeysToolStripMenuItem";
            this.switchkeysToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.switchkeysToolStripMenuItem.Click += new System.EventHandler(this.switchkeysToolStripMenuItem_Click);
            // 
            // tracksToolStripMenuItem
            // 
            this.tracksToolStripMenuItem.AccessibleDescription = null;
            this.tracksToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.tracksToolStripMenuItem, "tracksToolStripMenuItem");
            this.tracksToolStripMenuItem.BackgroundImage = null;
            this.tracksToolStripMenuItem.Name = "tracksToolStripMenuItem";
            this.tracksToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.tracksToolStripMenuItem.Click += new System.EventHandler(this.tracksToolStripMenuItem_Click);
            // 
            // blocksToolStripMenuItem
            // 
            this.blocksToolStripMenuItem.AccessibleDescription = null;
            this.blocksToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.blocksToolStripMenuItem, "blocksToolStripMenuItem");
            this.blocksToolStripMenuItem.BackgroundImage = null;
            this.blocksToolStripMenuItem.Name = "blocksToolStripMenuItem";
            this.blocksToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.blocksToolStripMenuItem.Click += new System.EventHandler(this.blocksToolStripMenuItem_Click);
            // 
            // announcementButtonsToolStripMenuItem
            // 
            this.announcementButtonsToolStripMenuItem.AccessibleDescription = null;
            this.announcementButtonsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.announcementButtonsToolStripMenuItem, "announcementButtonsToolStripMenuItem");
            this.announcementButtonsToolStripMenuItem.BackgroundImage = null;
            this.announcementButtonsToolStripMenuItem.Name = "announcementButtonsToolStripMenuItem";
            this.announcementButtonsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.announcementButtonsToolStripMenuItem.Click += new System.EventHandler(this.announcementButtonsToolStripMenuItem_Click);
            // 
            // catenaryGroupsToolStripMenuItem
            // 
            this.catenaryGroupsToolStripMenuItem.AccessibleDescription = null;
            this.catenaryGroupsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.catenaryGroupsToolStripMenuItem, "catenaryGroupsToolStripMenuItem");
            this.catenaryGroupsToolStripMenuItem.BackgroundImage = null;
            this.catenaryGroupsToolStripMenuItem.Name = "catenaryGroupsToolStripMenuItem";
            this.catenaryGroupsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.catenaryGroupsToolStripMenuItem.Click += new System.EventHandler(this.catenaryGroupsToolStripMenuItem_Click);
            // 
            // catenarySUPERGroupsToolStripMenuItem
            // 
            this.catenarySUPERGroupsToolStripMenuItem.AccessibleDescription = null;
            this.catenarySUPERGroupsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.catenarySUPERGroupsToolStripMenuItem, "catenarySUPERGroupsToolStripMenuItem");
            this.catenarySUPERGroupsToolStripMenuItem.BackgroundImage = null;
            this.catenarySUPERGroupsToolStripMenuItem.Name = "catenarySUPERGroupsToolStripMenuItem";
            this.catenarySUPERGroupsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.catenarySUPERGroupsToolStripMenuItem.Click += new System.EventHandler(this.catenarySUPERGroupsToolStripMenuItem_Click);
            // 
            // consoleToolStripMenuItem
            // 
            this.consoleToolStripMenuItem.AccessibleDescription = null;
            this.consoleToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.consoleToolStripMenuItem, "consoleToolStripMenuItem");
            this.consoleToolStripMenuItem.BackgroundImage = null;
            this.consoleToolStripMenuItem.Name = "consoleToolStripMenuItem";
            this.consoleToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.consoleToolStripMenuItem.Click += new System.EventHandler(this.consoleToolStripMenuItem_Click);
            // 
            // conversationsToolStripMenuItem
            // 
            this.conversationsToolStripMenuItem.AccessibleDescription = null;
            this.conversationsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.conversationsToolStripMenuItem, "conversationsToolStripMenuItem");
            this.conversationsToolStripMenuItem.BackgroundImage = null;
            this.conversationsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trainWaitingAtSignalToolStripMenuItem,
            this.neighbourRequestAltTrackToolStripMenuItem,
            this.neighbourNotifiesOfDelayToolStripMenuItem,
            this.neighbouToolStripMenuItem,
            this.neighbourRequestsDirChangeToolStripMenuItem,
            this.greaserRequestsSwitchThrownToolStripMenuItem,
            this.requestStartOfPossessionToolStripMenuItem,
            this.notifyEndOfPossessionToolStripMenuItem,
            this.requestStartOfCatenaryEarthingToolStripMenuItem,
            this.notifyEndOfCatenaryEarthingToolStripMenuItem});
            this.conversationsToolStripMenuItem.Name = "conversationsToolStripMenuItem";
            this.conversationsToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // trainWaitingAtSignalToolStripMenuItem
            // 
            this.trainWaitingAtSignalToolStripMenuItem.AccessibleDescription = null;
            this.trainWaitingAtSignalToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.trainWaitingAtSignalToolStripMenuItem, "trainWaitingAtSignalToolStripMenuItem");
            this.trainWaitingAtSignalToolStripMenuItem.BackgroundImage = null;
            this.trainWaitingAtSignalToolStripMenuItem.Name = "trainWaitingAtSignalToolStripMenuItem";
            this.trainWaitingAtSignalToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.trainWaitingAtSignalToolStripMenuItem.Click += new System.EventHandler(this.trainWaitingAtSignalToolStripMenuItem_Click);
            // 
            // neighbourRequestAltTrackToolStripMenuItem
            // 
            this.neighbourRequestAltTrackToolStripMenuItem.AccessibleDescription = null;
            this.neighbourRequestAltTrackToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.neighbourRequestAltTrackToolStripMenuItem, "neighbourRequestAltTrackToolStripMenuItem");
            this.neighbourRequestAltTrackToolStripMenuItem.BackgroundImage = null;
            this.neighbourRequestAltTrackToolStripMenuItem.Name = "neighbourRequestAltTrackToolStripMenuItem";
            this.neighbourRequestAltTrackToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.neighbourRequestAltTrackToolStripMenuItem.Click += new System.EventHandler(this.neighbourRequestAltTrackToolStripMenuItem_Click);
            // 
            // neighbourNotifiesOfDelayToolStripMenuItem
            // 
            this.neighbourNotifiesOfDelayToolStripMenuItem.AccessibleDescription = null;
            this.neighbourNotifiesOfDelayToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.neighbourNotifiesOfDelayToolStripMenuItem, "neighbourNotifiesOfDelayToolStripMenuItem");
            this.neighbourNotifiesOfDelayToolStripMenuItem.BackgroundImage = null;
            this.neighbourNotifiesOfDelayToolStripMenuItem.Name = "neighbourNotifiesOfDelayToolStripMenuItem";
            this.neighbourNotifiesOfDelayToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.neighbourNotifiesOfDelayToolStripMenuItem.Click += new System.EventHandler(this.neighbourNotifiesOfDelayToolStripMenuItem_Click);
            // 
            // neighbouToolStripMenuItem
            // 
            this.neighbouToolStripMenuItem.AccessibleDescription = null;
            this.neighbouToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.neighbouToolStripMenuItem, "neighbouToolStripMenuItem");
            this.neighbouToolStripMenuItem.BackgroundImage = null;
            this.neighbouToolStripMenuItem.Name = "neighbouToolStripMenuItem";
            this.neighbouToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.neighbouToolStripMenuItem.Click += new System.EventHandler(this.neighbouToolStripMenuItem_Click);
            // 
            // neighbourRequestsDirChangeToolStripMenuItem
            // 
            this.neighbourRequestsDirChangeToolStripMenuItem.AccessibleDescription = null;
            this.neighbourRequestsDirChangeToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.neighbourRequestsDirChangeToolStripMenuItem, "neighbourRequestsDirChangeToolStripMenuItem");
            this.neighbourRequestsDirChangeToolStripMenuItem.BackgroundImage = null;
            this.neighbourRequestsDirChangeToolStripMenuItem.Name = "neighbourRequestsDirChangeToolStripMenuItem";
            this.neighbourRequestsDirChangeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.neighbourRequestsDirChangeToolStripMenuItem.Click += new System.EventHandler(this.neighbourRequestsDirChangeToolStripMenuItem_Click);
            // 
            // greaserRequestsSwitchThrownToolStripMenuItem
            // 
            this.greaserRequestsSwitchThrownToolStripMenuItem.AccessibleDescription = null;
            this.greaserRequestsSwitchThrownToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.greaserRequestsSwitchThrownToolStripMenuItem, "greaserRequestsSwitchThrownToolStripMenuItem");
            this.greaserRequestsSwitchThrownToolStripMenuItem.BackgroundImage = null;
            this.greaserRequestsSwitchThrownToolStripMenuItem.Name = "greaserRequestsSwitchThrownToolStripMenuItem";
            this.greaserRequestsSwitchThrownToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // requestStartOfPossessionToolStripMenuItem
            // 
            this.requestStartOfPossessionToolStripMenuItem.AccessibleDescription = null;
            this.requestStartOfPossessionToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.requestStartOfPossessionToolStripMenuItem, "requestStartOfPossessionToolStripMenuItem");
            this.requestStartOfPossessionToolStripMenuItem.BackgroundImage = null;
            this.requestStartOfPossessionToolStripMenuItem.Name = "requestStartOfPossessionToolStripMenuItem";
            this.requestStartOfPossessionToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // notifyEndOfPossessionToolStripMenuItem
            // 
            this.notifyEndOfPossessionToolStripMenuItem.AccessibleDescription = null;
            this.notifyEndOfPossessionToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.notifyEndOfPossessionToolStripMenuItem, "notifyEndOfPossessionToolStripMenuItem");
            this.notifyEndOfPossessionToolStripMenuItem.BackgroundImage = null;
            this.notifyEndOfPossessionToolStripMenuItem.Name = "notifyEndOfPossessionToolStripMenuItem";
            this.notifyEndOfPossessionToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // requestStartOfCatenaryEarthingToolStripMenuItem
            // 
            this.requestStartOfCatenaryEarthingToolStripMenuItem.AccessibleDescription = null;
            this.requestStartOfCatenaryEarthingToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.requestStartOfCatenaryEarthingToolStripMenuItem, "requestStartOfCatenaryEarthingToolStripMenuItem");
            this.requestStartOfCatenaryEarthingToolStripMenuItem.BackgroundImage = null;
            this.requestStartOfCatenaryEarthingToolStripMenuItem.Name = "requestStartOfCatenaryEarthingToolStripMenuItem";
            this.requestStartOfCatenaryEarthingToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // notifyEndOfCatenaryEarthingToolStripMenuItem
            // 
            this.notifyEndOfCatenaryEarthingToolStripMenuItem.AccessibleDescription = null;
            this.notifyEndOfCatenaryEarthingToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.notifyEndOfCatenaryEarthingToolStripMenuItem, "notifyEndOfCatenaryEarthingToolStripMenuItem");
            this.notifyEndOfCatenaryEarthingToolStripMenuItem.BackgroundImage = null;
            this.notifyEndOfCatenaryEarthingToolStripMenuItem.Name = "notifyEndOfCatenaryEarthingToolStripMenuItem";
            this.notifyEndOfCatenaryEarthingToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // trackProfilesToolStripMenuItem
            // 
            this.trackProfilesToolStripMenuItem.AccessibleDescription = null;
            this.trackProfilesToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.trackProfilesToolStripMenuItem, "trackProfilesToolStripMenuItem");
            this.trackProfilesToolStripMenuItem.BackgroundImage = null;
            this.trackProfilesToolStripMenuItem.Name = "trackProfilesToolStripMenuItem";
            this.trackProfilesToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.trackProfilesToolStripMenuItem.Click += new System.EventHandler(this.trackProfilesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.AccessibleDescription = null;
            this.toolStripMenuItem6.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            this.toolStripMenuItem6.BackgroundImage = null;
            this.toolStripMenuItem6.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.severeToolStripMenuItem,
            this.warningToolStripMenuItem,
            this.acceptableToolStripMenuItem});
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.ShortcutKeyDisplayString = null;
            // 
            // severeToolStripMenuItem
            // 
            this.severeToolStripMenuItem.AccessibleDescription = null;
            this.severeToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.severeToolStripMenuItem, "severeToolStripMenuItem");
            this.severeToolStripMenuItem.BackgroundImage = null;
            this.severeToolStripMenuItem.Name = "severeToolStripMenuItem";
            this.severeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.severeToolStripMenuItem.Click += new System.EventHandler(this.severeToolStripMenuItem_Click);
            // 
            // warningToolStripMenuItem
            // 
            this.warningToolStripMenuItem.AccessibleDescription = null;
            this.warningToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.warningToolStripMenuItem, "warningToolStripMenuItem");
            this.warningToolStripMenuItem.BackgroundImage = null;
            this.warningToolStripMenuItem.Name = "warningToolStripMenuItem";
            this.warningToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.warningToolStripMenuItem.Click += new System.EventHandler(this.warningToolStripMenuItem_Click);
            // 
            // acceptableToolStripMenuItem
            // 
            this.acceptableToolStripMenuItem.AccessibleDescription = null;
            this.acceptableToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.acceptableToolStripMenuItem, "acceptableToolStripMenuItem");
            this.acceptableToolStripMenuItem.BackgroundImage = null;
            this.acceptableToolStripMenuItem.Name = "acceptableToolStripMenuItem";
            this.acceptableToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.acceptableToolStripMenuItem.Click += new System.EventHandler(this.acceptableToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.AccessibleDescription = null;
            this.helpToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.BackgroundImage = null;
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manualToolStripMenuItem,
            this.toolStripMenuItem1,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // manualToolStripMenuItem
            // 
            this.manualToolStripMenuItem.AccessibleDescription = null;
            this.manualToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.manualToolStripMenuItem, "manualToolStripMenuItem");
            this.manualToolStripMenuItem.BackgroundImage = null;
            this.manualToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.book;
            this.manualToolStripMenuItem.Name = "manualToolStripMenuItem";
            this.manualToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.manualToolStripMenuItem.Click += new System.EventHandler(this.manualToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.AccessibleDescription = null;
            this.toolStripMenuItem1.AccessibleName = null;
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.AccessibleDescription = null;
            this.aboutToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.BackgroundImage = null;
            this.aboutToolStripMenuItem.Image = global::Signals_Basic.Properties.Resources.information;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.AccessibleDescription = null;
            this.statusStrip.AccessibleName = null;
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.BackgroundImage = null;
            this.statusStrip.Font = null;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.speedLabel,
            this.spacer,
            this.salaryLabel});
            this.statusStrip.Name = "statusStrip";
            // 
            // speedLabel
            // 
            this.speedLabel.AccessibleDescription = null;
            this.speedLabel.AccessibleName = null;
            resources.ApplyResources(this.speedLabel, "speedLabel");
            this.speedLabel.BackColor = System.Drawing.Color.Transparent;
            this.speedLabel.BackgroundImage = null;
            this.speedLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.speedLabel.Name = "speedLabel";
            // 
            // spacer
            // 
            this.spacer.AccessibleDescription = null;
            this.spacer.AccessibleName = null;
            resources.ApplyResources(this.spacer, "spacer");
            this.spacer.BackColor = System.Drawing.Color.Transparent;
            this.spacer.BackgroundImage = null;
            this.spacer.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.spacer.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.spacer.Name = "spacer";
            this.spacer.Spring = true;
            // 
            // salaryLabel
            // 
            this.salaryLabel.AccessibleDescription = null;
            this.salaryLabel.AccessibleName = null;
            resources.ApplyResources(this.salaryLabel, "salaryLabel");
            this.salaryLabel.BackColor = System.Drawing.Color.Transparent;
            this.salaryLabel.BackgroundImage = null;
            this.salaryLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.salaryLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.salaryLabel.Name = "salaryLabel";
            // 
            // blinkTimer
            // 
            this.blinkTimer.Enabled = true;
            this.blinkTimer.Interval = 800;
            this.blinkTimer.Tick += new System.EventHandler(this.blinkTimer_Tick);
            // 
            // Main
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.BackgroundImage = null;
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.Font = null;
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "Main";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Main_Load);
            this.Shown += new System.EventHandler(this.Main_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Main_KeyUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStripMenuItem designMenu;
        private System.Windows.Forms.ToolStripMenuItem routesMenu;
        private System.Windows.Forms.ToolStripStatusLabel itemLabel;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem designToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem routesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem simulationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pauseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flankingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spawnToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem viewDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem simulationToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem switchesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startButtonsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem switchkeysToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tracksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blocksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem consoleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem conversationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trainWaitingAtSignalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem neighbourRequestAltTrackToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem neighbourNotifiesOfDelayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem neighbouToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem neighbourRequestsDirChangeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem announcementButtonsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem routesToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem trackProfilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem volumeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem notebookToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem upcomingTrainsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem severeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem warningToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem acceptableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem plannedEngineeringWorksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem greaserRequestsSwitchThrownToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem requestStartOfPossessionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem notifyEndOfPossessionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem requestStartOfCatenaryEarthingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem notifyEndOfCatenaryEarthingToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel spacer;
        private System.Windows.Forms.ToolStripStatusLabel salaryLabel;
        private System.Windows.Forms.ToolStripStatusLabel speedLabel;
        private System.Windows.Forms.Timer blinkTimer;
        private System.Windows.Forms.ToolStripMenuItem catenaryGroupsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem catenarySUPERGroupsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem catenaryControlsToolStripMenuItem;
    }
}
