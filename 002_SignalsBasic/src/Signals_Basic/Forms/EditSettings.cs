/*
 * Edits the program's settings in a dialog whose change handlers write straight into
 * Properties.Settings.Default, so changes live in memory until OK saves them or Cancel reloads the
 * stored values. The constructors run InitializeComponent and then InitForm, which centres the
 * form, stacks every panel at the same spot and calls the Init methods that fill each control from
 * the settings. Guard flags stop handlers from writing while a panel is being filled. The settings
 * tree switches panels: BeforeSelect hides them all and AfterSelect shows the one matching the
 * node's name. The sound panel keeps a SoundManager loaded with a bell sample written to a
 * temporary file, and that file is deleted when the form closes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;
using Common.Wrappers;
using Common.Helpers;
using Signals_Basic.Parts;
using Microsoft.Win32;

namespace Signals_Basic.Forms {
	/// <summary>
	/// This Form allows you to modify some of the program's settings
	/// </summary>
	public partial class EditSettings : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// Plays the test sample; set to null in InitSound when no device is listed, and rebuilt
		/// whenever the selected device changes.
		/// </summary>
		private SoundManager sounds;
		private bool languageChanged;
		/// <summary>
		/// Name and id of each enumerated device, added in the same order as the soundDevices
		/// items.
		/// </summary>
		private List<EnumeratedSoundDevice> detectedDevices;
		/// <summary>
		/// True for the duration of InitSound so that filling and selecting the device list does
		/// not rebuild the SoundManager.
		/// </summary>
		private bool loading;
		private Main parent;
		/// <summary>
		/// Set while InitDate fills the calendar and the up-down boxes, so their change events do
		/// not write a half-loaded start time.
		/// </summary>
		private bool ByPassDateUpdate;
		/// <summary>
		/// Path of the temporary bell file, passed to every SoundManager built here and deleted on
		/// closing.
		/// </summary>
		private string tempSoundPath = "";
		/// <summary>
		/// Combo indices (0 English, 1 Dutch, 2 German); both stay -1 when the stored language code
		/// is none of these. OK compares them to decide whether to reload the localisation.
		/// </summary>
		private int currentLanguage = -1;
		private int initialLanguage = -1;
		/// <summary>
		/// Starts true so that InitSimulationPanel can set the checkbox without writing
		/// UseDefaultTimeTable back.
		/// </summary>
		private bool bypassTimetableSettings = true;
		#endregion

		#region Constructors
		/// <summary>
		/// Opens on the simulation panel; same as the other constructor with WithLanguage false.
		/// </summary>
		public EditSettings(Main parent)
		{
			// Required designer formals
			InitializeComponent();
			
			
			this.parent = parent;
			InitForm(false);
		}

		/// <summary>
		/// With WithLanguage true the language panel is shown first instead of the simulation
		/// panel; the tree selection itself is not changed.
		/// </summary>
		public EditSettings(Main parent, bool WithLanguage)
		{
			// Required designer formals
			InitializeComponent();
			
			
			this.parent = parent;
			InitForm(WithLanguage);
		}
		#endregion

        #region Properties
        /// <summary>
        /// Taken from the main window each time, so it follows any agent OK assigns after a
        /// language change.
        /// </summary>
        public LocalizationAgent Loc
        {
            get { return this.parent.Loc; }
        }
	
        #endregion

		
		#region Initialisation
		private void InitForm(bool showLanguage)
		{
			//position et al
			this.Width = 800;
			this.Height = 440;
			StartPosition = FormStartPosition.Manual;
			// Centred on the screen that holds the main window, within its working area.
			Screen s = Screen.FromHandle(parent.Handle);
			// Example: a working area 1920 wide starting at 0 gives (1920 - 800) / 2 = 560.
			this.Left = Math.Abs((s.WorkingArea.Width - this.Width)/2)  + s.WorkingArea.Left;
			this.Top =  Math.Abs((s.WorkingArea.Height - this.Height)/2)  + s.WorkingArea.Top;
			//menu
			// Mono's TreeNode deserialisation drops the node Names the resx gives, and
			// AfterSelect matches on them, so they are set again here.
			settingsTree.Nodes[0].Name = "simulationNode";
			settingsTree.Nodes[0].Nodes[0].Name = "startDateAndTimeNode";
			settingsTree.Nodes[0].Nodes[1].Name = "occurrencesNode";
			settingsTree.Nodes[0].Nodes[2].Name = "delaysNode";
			// The designer adds four top-level nodes; the first has three children, matched above.
			settingsTree.Nodes[1].Name = "soundNode";
			settingsTree.Nodes[2].Name = "languageNode";
			settingsTree.Nodes[3].Name = "savingNode";
			// Every panel sits at 0,0 inside contentPanel, overlapping the others, so visibility
			// alone decides which one shows.
			simulationPanel.Visible = !showLanguage;
			simulationPanel.Top = 0;
			simulationPanel.Left = 0;
			delaysPanel.Visible = false;
			delaysPanel.Top = 0;
			delaysPanel.Left = 0;
			occurrencesPanel.Visible = false;
			occurrencesPanel.Top = 0;
			occurrencesPanel.Left = 0;
			languagePanel.Visible = showLanguage;
			languagePanel.Top = 0;
			languagePanel.Left = 0;
			soundPanel.Visible = false;
			soundPanel.Left = 0;
			soundPanel.Top = 0;
			startTimePanel.Visible = false;
			startTimePanel.Top = 0;
			startTimePanel.Left = 0;
			savingAndLoadingPanel.Visible = false;
			savingAndLoadingPanel.Top = 0;
			savingAndLoadingPanel.Left = 0;

			// InitSound comes last and holds the loading flag for its own duration.
			InitSimulationPanel();
			InitSavingAndLoading();
			InitLanguage();
			InitIrregularities();
			InitDelays();
			InitDate();
			
			InitSound();
		}
		#endregion
		
		#region DirectXDiag Tab
		private void DirectXDiag_Click(object sender, System.EventArgs e)
		{
		}
		#endregion
		
		#region GUI Tab Controls
		#region Menu Toggling
		private void settingsTree_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
    
		}
		
		/// <summary>
		/// Hides every panel, so that AfterSelect only has to show one; a node whose name matches
		/// none of the checks there leaves the content area empty.
		/// </summary>
		private void settingsTree_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			simulationPanel.Visible = false;
			delaysPanel.Visible = false;
			occurrencesPanel.Visible = false;
			languagePanel.Visible = false;
			soundPanel.Visible = false;
			startTimePanel.Visible = false;
			savingAndLoadingPanel.Visible = false;
		}
		
		/// <summary>
		/// Compares against the names set in InitForm, so renaming a node there means changing the
		/// matching string here too.
		/// </summary>
		private void settingsTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.Name == "simulationNode")
			{
				simulationPanel.Visible = true;
			}
			if(e.Node.Name == "languageNode")
			{
				languagePanel.Visible = true;
			}
			if(e.Node.Name == "soundNode")
			{
				soundPanel.Visible = true;
			}
			if(e.Node.Name == "delaysNode")
			{
				delaysPanel.Visible = true;
			}
			if(e.Node.Name == "startDateAndTimeNode")
			{
				startTimePanel.Visible = true;
			}
			if(e.Node.Name == "savingNode")
			{
				savingAndLoadingPanel.Visible = true;
			}
			if(e.Node.Name == "occurrencesNode")
			{
				occurrencesPanel.Visible = true;
			}
		}
		#endregion

		#region Exit Buttons
		/// <summary>
		/// Closes without Save. The values the handlers already put into Settings.Default are
		/// reloaded, so the settings stay as last saved.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Properties.Settings.Default.Reload();
			Close();
		}
		
		/// <summary>
		/// Save stores the values the handlers already placed in Settings.Default; the language is
		/// then reapplied only if the combo index differs from the one at opening.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			//update default properties
			Properties.Settings.Default.Save();
			Properties.Settings.Default.Reload();
			
			//change language
			if(initialLanguage != currentLanguage)
			{
				//reload localisation
				parent.localization = new LocalizationAgent(Properties.Resources.language, Properties.Settings.Default.Language);
				
				//update UI
				LanguageCollector langs = new LanguageCollector();
				int count = 0;
				CultureInfoDisplayItem[] languageCollection = langs.GetLanguages(LanguageCollector.LanguageNameDisplay.NativeName, out count);
				CultureInfo culture = null;
				// Finds the culture whose IETF tag equals the stored code, such as "nl"; if none
				// matches, culture stays null and is passed on as it is.
				for (int x = 0; x < languageCollection.Length; x++)
				{
					if (Properties.Settings.Default.Language == languageCollection[x].CultureInfo.IetfLanguageTag)
					{
						culture = languageCollection[x].CultureInfo;
						break;
					}
				}

				LanguageManager.Instance.ChangeCurrentThreadUICulture(culture);
				// Reapplies resources to the main window, and to the start form below if one
				// exists.
				LanguageManager.Instance.ChangeLanguage(parent);
				// The resources give the bare About text; Main_Load appends the program's name.
				parent.Main_Load(parent, EventArgs.Empty);
				if(parent.startForm != null)
				{
					LanguageManager.Instance.ChangeLanguage(parent.startForm);
				}
			}
			Close();
		}
		#endregion
		
		#region Simulation Panel
		private void InitSimulationPanel()
		{
			bypassTimetableSettings = true;
			// The timetable group shows only when the main window's keyValidated is set; otherwise
			// the checkbox moves 100 pixels down.
			timeTableGroupBox.Visible = parent.keyValidated;
			if(!parent.keyValidated)
			{
				simulationShowSettingsCheckBox.Top += 100;
			}
			// The checkbox means the opposite of UseDefaultTimeTable: checked means asking for a
			// timetable.
			timetableAskWhileLoadingSimulation.Checked = !Properties.Settings.Default.UseDefaultTimeTable;
			timetableLocationBox.Enabled = !Properties.Settings.Default.UseDefaultTimeTable;
			timetableBrowse.Enabled = !Properties.Settings.Default.UseDefaultTimeTable;
			simulationShowSettingsCheckBox.Checked = Properties.Settings.Default.ShowSettingsBeforeSim;
			timetableLocationBox.Text = Properties.Settings.Default.TimeTablePath;
			// The file picker is enabled only when the folder in the location box exists and the
			// default timetable is not used.
			timeTablePathBox.Enabled = Directory.Exists(timetableLocationBox.Text) && !Properties.Settings.Default.UseDefaultTimeTable;
			timeTablePathBrowse.Enabled = Directory.Exists(timetableLocationBox.Text) && !Properties.Settings.Default.UseDefaultTimeTable;
			timeTablePathBox.Text = Properties.Settings.Default.PreferredTimeTable;
			// From here on the checkbox handler writes UseDefaultTimeTable again.
			bypassTimetableSettings = false;
		}

		private void timetableAskWhileLoadingSimulation_CheckedChanged(object sender, EventArgs e)
		{
			// The folder controls follow the checkbox at once, even during initialisation; only
			// the settings write is guarded.
			timetableLocationBox.Enabled = timetableAskWhileLoadingSimulation.Checked;
			timetableBrowse.Enabled = timetableAskWhileLoadingSimulation.Checked;
			if(!bypassTimetableSettings)
			{
				Properties.Settings.Default.UseDefaultTimeTable = !timetableAskWhileLoadingSimulation.Checked;
			}
			timeTablePathBox.Enabled = Directory.Exists(timetableLocationBox.Text) && timetableAskWhileLoadingSimulation.Checked;
			timeTablePathBrowse.Enabled = Directory.Exists(timetableLocationBox.Text) && timetableAskWhileLoadingSimulation.Checked;
		}

         private void timetableLocationBox_TextChanged(object sender, EventArgs e)
		{
			// Stores the text on every change, typed or set by the folder dialog, even if the
			// folder does not exist.
			Properties.Settings.Default.TimeTablePath = timetableLocationBox.Text;
			timeTablePathBox.Enabled = Directory.Exists(timetableLocationBox.Text);
			timeTablePathBrowse.Enabled = Directory.Exists(timetableLocationBox.Text);
		}

		private void timetableBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog browser = new FolderBrowserDialog();
			
			browser.Description = Loc.Get(66u, "Choose Timetable Directory");
            browser.RootFolder = Environment.SpecialFolder.MyComputer;
			browser.ShowNewFolderButton = true;
			
			if(browser.ShowDialog() == DialogResult.OK)
			{
				// Setting Text raises timetableLocationBox_TextChanged, which stores the path and
				// updates the file picker.
				timetableLocationBox.Text = browser.SelectedPath;
			}
		}
		
		private void simulationShowSettingsCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			Properties.Settings.Default.ShowSettingsBeforeSim = simulationShowSettingsCheckBox.Checked;
		}
		#endregion
		
		#region Save & Load Panel
		private void browseSaveLocation_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog browser = new FolderBrowserDialog();
			
			browser.Description = "Choose Saved Simulation Directory";
            browser.RootFolder = Environment.SpecialFolder.MyComputer;
			browser.ShowNewFolderButton = true;
			
			if(browser.ShowDialog() == DialogResult.OK)
			{
				// Setting Text raises savelocationBox_TextChanged, which stores the path.
				savelocationBox.Text = browser.SelectedPath;
			}
		}
		
		private void savelocationBox_TextChanged(object sender, System.EventArgs e)
		{
			// Stored as typed, with no check that the folder exists.
			Properties.Settings.Default.SavePath = savelocationBox.Text;
		}
		
		private void InitSavingAndLoading()
		{
			savelocationBox.Text = Properties.Settings.Default.SavePath;
		}
		#endregion
		
		#region Occurrences Panel

		/// <summary>
		/// Stored values must lie within the bars' range of 0 to 100, as TrackBar.Value throws
		/// ArgumentOutOfRangeException otherwise. Each assignment that changes a bar raises its
		/// handler, which writes the same value back.
		/// </summary>
		private void InitIrregularities()
		{
			engineeringWorksBar.Value = Signals_Basic.Properties.Settings.Default.EngineeringWorks;
			stationDwellingBar.Value = Signals_Basic.Properties.Settings.Default.StationDwelling;
			irregularitiesBar.Value = Signals_Basic.Properties.Settings.Default.Irregularities;
			switchGreasingBar.Value = Signals_Basic.Properties.Settings.Default.SwitchGreasing;
            weatherBar.Value = Signals_Basic.Properties.Settings.Default.PoorWeather;
            extraTrainsBar.Value = Signals_Basic.Properties.Settings.Default.ExtraTrains;
		}
	
		/// <summary>
		/// These handlers each copy one bar's value (0 to 100, in steps of 5 by keyboard) into its
		/// setting.
		/// </summary>
		private void engineeringWorksBar_ValueChanged(object sender, EventArgs e)
		{
			Signals_Basic.Properties.Settings.Default.EngineeringWorks = engineeringWorksBar.Value;
		}

		private void switchGreasingBar_ValueChanged(object sender, EventArgs e)
		{
			Signals_Basic.Properties.Settings.Default.SwitchGreasing = switchGreasingBar.Value;
		}
		
		private void stationDwellingBar_ValueChanged(object sender, EventArgs e)
		{
                 Signals_Basic.Properties.Settings.Default.StationDwelling = stationDwellingBar.Value;
		}

         private void irregularitiesBar_ValueChanged(object sender, EventArgs e)
		{
			Signals_Basic.Properties.Settings.Default.Irregularities = irregularitiesBar.Value;
		}
         private void weatherBar_ValueChanged(object sender, EventArgs e)
         {
             Signals_Basic.Properties.Settings.Default.PoorWeather = weatherBar.Value;
         }

         private void extraTrainsBar_ValueChanged(object sender, EventArgs e)
         {
             Signals_Basic.Properties.Settings.Default.ExtraTrains = extraTrainsBar.Value;
         }
		#endregion
		
		#region Language Panel
		private void InitLanguage()
		{
			// The item order fixes the index mapping 0 en, 1 nl, 2 de used by the switch in
			// languageCombo_SelectedIndexChanged.
			languageCombo.Items.Clear();
			languageCombo.Items.Add("English");
			languageCombo.Items.Add("Nederlands");
			languageCombo.Items.Add("Deutsch");
			
			if(Properties.Settings.Default.Language == "en")
			{
				initialLanguage = 0;
				currentLanguage = 0;
				// currentLanguage is set before SelectedIndex, so the change event this raises
				// finds equal indices and leaves the setting alone.
				languageCombo.SelectedIndex = 0;
			}
			
			if(Properties.Settings.Default.Language == "nl")
			{
				initialLanguage = 1;
				currentLanguage = 1;
				languageCombo.SelectedIndex = 1;
			}
			
			if(Properties.Settings.Default.Language == "de")
			{
				initialLanguage = 2;
				currentLanguage = 2;
				languageCombo.SelectedIndex = 2;
			}
		}

		private void languageCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			//currently English, Dutch and German.
			if(currentLanguage != languageCombo.SelectedIndex)
			{
				switch(languageCombo.SelectedIndex)
				{
					case 0:
						//English
						Properties.Settings.Default.Language = "en";
						currentLanguage = 0;
						break;
					case 1:
						//Nederlands
						Properties.Settings.Default.Language = "nl";
						currentLanguage = 1;
						break;
					case 2:
						//Deutsch
						Properties.Settings.Default.Language = "de";
						currentLanguage = 2;
						break;
				}
			}
		}
		#endregion

        #region Delays Panel

        private void InitDelays()
        {
            // The chance value is assigned as stored, so it must already lie in 0 to 100.
            chanceDelaysBar.Value = Signals_Basic.Properties.Settings.Default.Delays;
            // Clamps into the bar's range: 130 gives Min(130, 100) = 100, and -10 gives Max(-10,
            // 0) = 0. A clamped value that changes the bar is written back by its handler.
            shortDelayBar.Value = Math.Max(Math.Min(Signals_Basic.Properties.Settings.Default.SmallDelays, shortDelayBar.Maximum),shortDelayBar.Minimum);
            mediumDelayBar.Value = Math.Max(Math.Min(Signals_Basic.Properties.Settings.Default.MediumDelays, mediumDelayBar.Maximum), mediumDelayBar.Minimum);
            longDelayBar.Value = Math.Max(Math.Min(Signals_Basic.Properties.Settings.Default.LongDelays, longDelayBar.Maximum), longDelayBar.Minimum);
        }


        private void chanceDelaysBar_ValueChanged(object sender, EventArgs e)
        {
            Signals_Basic.Properties.Settings.Default.Delays = chanceDelaysBar.Value;
        }

        private void shortDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Signals_Basic.Properties.Settings.Default.SmallDelays = shortDelayBar.Value;
        }

        private void mediumDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Signals_Basic.Properties.Settings.Default.MediumDelays = mediumDelayBar.Value;
        }

        private void longDelayBar_ValueChanged(object sender, EventArgs e)
        {
            Signals_Basic.Properties.Settings.Default.LongDelays = longDelayBar.Value;
        }

        #endregion

        #region Date Panel
        private void InitDate()
		{
			// Without this flag, setting SelectionStart would combine the new date with the
			// designer's hour and minute and overwrite StartDateTime before the stored time is
			// loaded.
			ByPassDateUpdate = true;
			dateTimeCalendar.SelectionStart = Signals_Basic.Properties.Settings.Default.StartDateTime;
			dateTimeCalendar.SelectionEnd = Signals_Basic.Properties.Settings.Default.StartDateTime;
			hourUpDown.Value = Signals_Basic.Properties.Settings.Default.StartDateTime.Hour;
			minuteUpDown.Value = Signals_Basic.Properties.Settings.Default.StartDateTime.Minute;
			ByPassDateUpdate = false;
			// Rewrites the setting from the controls once, so any seconds are dropped: 08:15:30 is
			// stored as 08:15:00.
			UpdateTime();
		}
		
		private void dateTimeCalendar_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			UpdateTime();
		}
		
		private void UpdateTime()
		{
			if(!ByPassDateUpdate)
			{
				// Midnight of the selected date plus the minutes and hours, so hour 14 and minute
				// 5 give 14:05 on that day.
				DateTime dtc = dateTimeCalendar.SelectionStart.Date;
				dtc = dtc.AddMinutes((double)minuteUpDown.Value);
				dtc = dtc.AddHours((double)hourUpDown.Value);
				Signals_Basic.Properties.Settings.Default.StartDateTime = dtc;
			}
		}
		
		private void hourUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateTime();
		}

		private void minuteUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateTime();
		}
		#endregion
		
		#region Sound Panel
		private void InitDevice(Guid device)
		{
			
		}
		
		/// <summary>
		/// Populate and select sound device
		/// </summary>
		private void InitSound()
		{
			// Keeps soundDevices_SelectedIndexChanged from rebuilding the manager while the list
			// is filled and selected below.
			loading = true;
			
			//attempt to create a SoundManager
			sounds = new SoundManager(this.Handle);
			
			//copy sample signal sound bell.wav
			byte[] temp = new byte[Properties.Resources.bell.Length];
			Properties.Resources.bell.Read(temp, 0, (int)Properties.Resources.bell.Length);
			MemoryStream oStream = new MemoryStream(temp);
			tempSoundPath = TempFile.WriteFile(oStream);
			
			//load the signal sound
			sounds.AddFile("Sample", tempSoundPath);
			
			//load the devices
			Dictionary<string, Guid> deviceList = SoundManager.EnumerateDevices();
			detectedDevices = new List<EnumeratedSoundDevice>();
			// Fields are assigned one by one without new, which C# allows only for a struct, so
			// each Add stores its own copy.
			EnumeratedSoundDevice thisDevice;
			foreach(KeyValuePair<string, Guid> kvp in deviceList)
			{
				thisDevice.name = kvp.Key;
				thisDevice.id = kvp.Value;
				detectedDevices.Add(thisDevice);
				soundDevices.Items.Add(thisDevice.name);
			}
			
			if(soundDevices.Items.Count > 0)
			{
				//initialise last used sound device
				Guid lastUsedDevice = new Guid();
				// A stored value that cannot be parsed throws here, and the catch leaves the empty
				// Guid in place.
				try
				{
					lastUsedDevice = new Guid(Properties.Settings.Default.SoundDevice);
				}
				catch{}
				// If no listed device has the stored id, nothing is selected; with loading set, no
				// selection here rebuilds the manager.
				foreach(EnumeratedSoundDevice d in detectedDevices)
				{
					if(d.id == lastUsedDevice)
					{
						if(soundDevices.Items.Contains(d.name))
						{
							soundDevices.SelectedIndex = soundDevices.Items.IndexOf(d.name);
						}
                        else
                        {
                            soundDevices.SelectedIndex = 0;
                        }
						break;
					}
				}
			}
			else
			{
				//no devices found
				soundDevices.Items.Add(" -- Sound Devices Not Found -- ");
				// With no devices, sounds is null; the mute, volume, test and device handlers
				// check for this.
				sounds = null;
			}
			
			//load the mute and volume settings
			muteBox.Checked = !Properties.Settings.Default.Sounds;
			volumeBar.Value = Properties.Settings.Default.Volume;
			
			AppDomain currentDomain = AppDomain.CurrentDomain;
			// Only assemblies already loaded into the domain at this point are examined, matched
			// by the file name of their manifest module.
			System.Reflection.Assembly[] assemblies = currentDomain.GetAssemblies();
			DXSoundInfo.Text = "";
			bool DirectXDetected = false;
			bool DirectSoundDetected = false;
			foreach (System.Reflection.Assembly assembly in assemblies) {
				if (assembly.ManifestModule.Name == "Microsoft.DirectX.dll") {
					DXSoundInfo.Text += assembly.FullName + "\r\n";
					DirectXDetected = true;
				}
				if (assembly.ManifestModule.Name == "Microsoft.DirectX.DirectSound.dll") {
					DXSoundInfo.Text += assembly.FullName + "\r\n";
					DirectSoundDetected = true;
				}

			}
			// The warning is added when either of the two assemblies is absent.
			if (!DirectXDetected || !DirectSoundDetected) {
				DXSoundInfo.Text += "\r\n\r\nSound assemblies not found!  Sound functionality is not available.";
			}
			//done
			loading = false;
		}



		private void muteBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Sounds and Mute are opposites: checking the box stores false for Sounds and mutes
			// the manager.
			Properties.Settings.Default.Sounds = !muteBox.Checked;
			if(sounds != null)
			{
				sounds.Mute = !Properties.Settings.Default.Sounds;
			}
		}

		private void volumeBar_ValueChanged(object sender, System.EventArgs e)
		{
			// The bar's 0 to 100 value goes to the manager unchanged.
			Properties.Settings.Default.Volume = volumeBar.Value;
			if(sounds != null)
			{
				sounds.Volume = Properties.Settings.Default.Volume;
			}
		}
		
		private void test_Click(object sender, System.EventArgs e)
		{
			if(sounds != null)
			{
				// Without a manager, as when no device was found, the button does nothing.
				sounds.Play("Sample");
			}
		}
		
		private void EditSettings_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			//remove tempfile
			try
			{
				// Any error while deleting, including a path that cannot be used, is swallowed so
				// that closing always proceeds.
				if(tempSoundPath != null)
				{
					FileInfo fileInformation = new FileInfo(tempSoundPath);
					fileInformation.Delete();
				}
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Update the current sound device to the one users selected.
		/// </summary>
		private void soundDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Rebuilds the SoundManager for the chosen device. It is skipped while loading, so
			// filling the list in InitSound does not dispose and recreate it, and when no device
			// was found, as there is no manager then. The device id is found by display name, so
			// if two devices share a name the first one wins.
			if(!loading && sounds != null)
			{
				sounds.Dispose();
				// Takes the selected display name, then looks its id up in detectedDevices.
				string device = (string)soundDevices.Items[soundDevices.SelectedIndex];
				Guid id = new Guid();
				foreach(EnumeratedSoundDevice d in detectedDevices)
				{
					if(d.name == device)
					{
						id = d.id;
						break;
					}
				}

				// When no name matched, the empty Guid is stored.
				Properties.Settings.Default.SoundDevice = id.ToString();
				try {
					// When the stored id equals the empty Guid's text, and also when building on
					// the chosen device throws, the default-device constructor is used.
					if(Signals_Basic.Properties.Settings.Default.SoundDevice != "00000000-0000-0000-0000-000000000000") {
						Guid tmpSoundDevice = new Guid(Signals_Basic.Properties.Settings.Default.SoundDevice);
						sounds = new SoundManager(this.Handle, tmpSoundDevice); 
					} else {
						sounds = new SoundManager(this.Handle);
					}
				} catch {
					sounds = new SoundManager(this.Handle);
				}
				// The old manager was disposed, so the new one needs the sample and the current
				// mute and volume settings again.
				sounds.AddFile("Sample", tempSoundPath);
				sounds.Mute = !Properties.Settings.Default.Sounds;
				sounds.Volume = Properties.Settings.Default.Volume;
			}
		}
		#endregion
		#endregion

		private void EditSettings_Load(object sender, EventArgs e)
		{

		}
		private void timeTablePathBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog browser = new OpenFileDialog();
			// The dialog opens in the folder from the location box, with .mdb files listed first.
			browser.InitialDirectory = timetableLocationBox.Text;
			browser.Title = Loc.Get(67u, "Choose Preferred Timetable");
			browser.Filter = "MS Access Database (*.mdb)|*.mdb|All Files|*.*";
			browser.FilterIndex = 0;
			browser.CheckFileExists = true;
			browser.CheckPathExists = true;
			browser.Multiselect = false;
			if (browser.ShowDialog() == DialogResult.OK)
			{
				// Setting Text also raises timeTablePathBox_TextChanged, which stores the same
				// file name.
				timeTablePathBox.Text = browser.FileName;
				Properties.Settings.Default.PreferredTimeTable = browser.FileName;
			}
		}

		private void timeTablePathBox_TextChanged(object sender, EventArgs e)
		{
			// Stores only an existing file or an empty box, so a partly typed path does not
			// replace the preference, while clearing the box removes it.
			if (File.Exists(timeTablePathBox.Text) || timeTablePathBox.Text.Length == 0)
			{
				Properties.Settings.Default.PreferredTimeTable = timeTablePathBox.Text;
			}
		}


	}
}
