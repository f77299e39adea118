/*
 * Hosts the main window of a railway signalling simulation: it picks the UI language, checks a
 * license key file, and then starts, saves, loads and ends a Sim object on user command. A new
 * game runs InitNew then Begin, and a saved one runs LoadExisting, DeserializeFromFile and then
 * Begin. Begin wires the sim's events to the status-strip labels and child windows and starts the
 * sim; End unloads it and reopens the Start dialog. The sim field is the shared state: many menu
 * handlers and the lazily built child windows check it for null, and End clears it along with
 * those windows. Key presses are copied into flags on the sim, and a blink timer flashes the speed
 * label while the sim is paused.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Diagnostics;
using System.Globalization;

using RenviRen;
using RenviRen.UI;
using RenviRen.Simulation;
using Common.Helpers;
using Signals_Basic.Forms;
using Common.Crypto;
using MajorFeedback;

namespace Signals_Basic
{
    public partial class Main : Form
    {
        /// <summary>
        /// Error codes that ValidateKey leaves in keyErrorCode; each is written out as an
        /// upper-case hexadecimal string of its int value, the way "{0:X}" turns 255 into "FF".
        /// </summary>
        private enum KeyErrorCodes : int
        {
            NameMismatch = 1600631744,
            DateMismatch = 654082762,
            ProductMismatch = 1119636611,
            DecryptError = 465721950
        }

        /// <summary>
        /// Set by the constructor when the first command-line argument is exactly "-f"; it skips
        /// the Start dialog in Main_Shown, attaches a debug console in Begin and is passed to
        /// sim.Load.
        /// </summary>
        private bool fastdebug;
        /// <summary>
        /// Result of ValidateKey, true only when the key file's name, product line and date all
        /// match; Begin copies it into each new or loaded sim.
        /// </summary>
        public bool keyValidated = false;
        /// <summary>
        /// Stays empty until a key file is found and a check fails; when several checks fail, the
        /// one ValidateKey writes last wins.
        /// </summary>
        public string keyErrorCode = "";
        /// <summary>
        /// Filled from the decrypted key lines by ValidateKey; it is reset to default first, so a
        /// parse that throws part way can leave only some fields set.
        /// </summary>
        public RegistrationData regData;
        public struct RegistrationData
        {
            public string name;
            public string email;
            public string date;
            public string guid;
        }

        public LocalizationAgent localization;
        public Start startForm;
        public LocalizationAgent Loc
        {
            get { return localization; }
        }
        

        /// <summary>
        /// Progress window shown while a sim loads; sim_loadUpdate forwards progress only while
        /// this is non-null, and Begin closes and clears it once the sim has started.
        /// </summary>
        WaitForm wf;
        /// <summary>
        /// The running simulation, or null when none is loaded; End, the menu handlers and the lazy
        /// window properties all depend on this being cleared and checked.
        /// </summary>
        Sim sim;
        /// <summary>
        /// Child windows are built on first use by the properties below, then closed and cleared in
        /// End so that the next sim gets fresh ones.
        /// </summary>
        CheatWindow cheatWindow;
        CatenarySwitchesForm catenarySwitchesForm;
        PredictTheFuture futureWorks;
        NoteForm notebook;
        SalaryViewer salaryViewer;

        /// <summary>
        /// Mirrors the timer's pause and resume events; blinkTimer_Tick reads it to decide whether
        /// to flash the speed label.
        /// </summary>
        bool simPaused = false;

        /// <summary>
        /// Built on first use even when sim is null, in which case the window receives a null sim;
        /// it is shown as an MDI child of this form.
        /// </summary>
        public CheatWindow CheatWindow
        {
            get
            {
                if (cheatWindow == null)
                {
                    cheatWindow = new CheatWindow(sim);
                    cheatWindow.MdiParent = this;
                }

                return cheatWindow;
            }
        }

        /// <summary>
        /// Built on first use and not made an MDI child, so it floats as its own window; End closes
        /// it only if it was ever built.
        /// </summary>
        public CatenarySwitchesForm CatenarySwitchesForm
        {
            get
            {
                if (catenarySwitchesForm == null)
                {
                    catenarySwitchesForm = new CatenarySwitchesForm(sim);
                }

                return catenarySwitchesForm;
            }
        }

        /// <summary>
        /// Returns null while no sim is loaded, so callers check sim first; the window stays bound
        /// to the sim that existed when it was first built.
        /// </summary>
        public Signals_Basic.Forms.PredictTheFuture FutureWorks
        {
            get
            {
                if (futureWorks == null && sim != null)
                {
                    futureWorks = new PredictTheFuture("Planned Engineering Works",sim);
                    futureWorks.MdiParent = this;
                }

                return futureWorks;
            }
        }

        /// <summary>
        /// Null while no sim exists; Begin sets the field directly, so after a start this returns
        /// the form Begin built instead of making a new one.
        /// </summary>
        public NoteForm NoteBook
        {
            get
            {
                if (notebook == null && sim != null)
                {
                    notebook = new NoteForm(sim, this);
                }

                return notebook;
            }
        }

        /// <summary>
        /// Null without a sim; otherwise built once as an MDI child and kept until End clears it.
        /// </summary>
        public SalaryViewer SalaryViewer
        {
            get
            {
                if (salaryViewer == null && sim != null)
                {
                    salaryViewer = new SalaryViewer(sim, this);
                    salaryViewer.MdiParent = this;
                }

                return salaryViewer;
            }
        }

        /// <summary>
        /// Order matters here: the UI culture is changed before InitializeComponent, so the
        /// controls are built after the change, and ValidateKey runs before any sim can copy
        /// keyValidated.
        /// </summary>
        public Main()
        {
            string[] args = Environment.GetCommandLineArgs();
            // Only the first argument is looked at, so "app.exe -f" enables fast debug while
            // "app.exe x -f" does not.
            if (args.Length > 1)
                fastdebug = (args[1] == "-f");
            else
                fastdebug = false;

            int found = 0;
            LanguageCollector l = new LanguageCollector();
            // The saved Language setting is matched against each culture's IETF tag, so a setting
            // of "en-US" picks the culture tagged "en-US"; with no match, ci stays null and is
            // passed on as it is.
            CultureInfoDisplayItem[] displayItems = l.GetLanguages(LanguageCollector.LanguageNameDisplay.EnglishName, out found);
            CultureInfo ci = null;
            for (int i = 0; i < displayItems.Length; i++)
            {
                if (Signals_Basic.Properties.Settings.Default.Language == displayItems[i].CultureInfo.IetfLanguageTag)
                {
                    ci = displayItems[i].CultureInfo;
                    break;
                }
            }

            LanguageManager lm = LanguageManager.Instance;
            lm.ChangeCurrentThreadUICulture(ci);

            InitializeComponent();
            ValidateKey();

            // The status labels and the save and design items stay hidden until Begin reveals them
            // for a running sim.
            salaryLabel.Visible = false;
            speedLabel.Visible = false;
            saveToolStripMenuItem.Visible = false;
            designToolStripMenuItem.Visible = false;

            // The localization agent is built from the embedded language resource and the same
            // Language setting that picked the culture above.
            LoadLanguage();
        }

        void LoadLanguage()
        {
            localization = new LocalizationAgent(Signals_Basic.Properties.Resources.language,
                Signals_Basic.Properties.Settings.Default.Language);
        }


        public void InitNew()
        {
            // Default start time for the sim, used unless the settings dialog below supplies
            // another.
            DateTime startTime = new DateTime(1965,7,14,12,0,16);

            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // When the setting is on, the modal SimConfig dialog runs first and its chosen date
            // and time replace the default.
            if(Signals_Basic.Properties.Settings.Default.ShowSettingsBeforeSim)
            {
                SimConfig cfg = new SimConfig(localization, this);
                cfg.ShowDialog();
                startTime = cfg.SelectedDateTime;
                cfg.Hide();
                cfg.Dispose();
                this.Invalidate();
            }

            // Shown before the Sim is built; progress reaches it once Begin has hooked loadUpdate,
            // and Begin closes it after the sim starts.
            wf = new WaitForm(this);
            wf.Show();

            // The two resource managers read the Demo and NX_Arnhem resource sets from this
            // assembly; LoadExisting puts matching managers into Sim's static fields for a loaded
            // game.
            sim = new Sim(this,new ResourceManager(Demo.ResourceManager.BaseName,System.Reflection.Assembly.GetExecutingAssembly()),
                new ResourceManager(NX_Arnhem.ResourceManager.BaseName, System.Reflection.Assembly.GetExecutingAssembly()),
                startTime,
                localization);
            Begin();
        }

        /// <summary>
        /// Joins a new or loaded simulation to the window, loads it and starts it.
        /// </summary>
        void Begin()
        {
            // The same fixed box name is handed to every sim, whether it is new or loaded.
            sim.ThisBox = "Lodelo";

            // Set on each Begin, so a loaded game also gets the result of this run's key check.
            sim.KeyValidated = keyValidated;

            // The fast-debug start (-f) attaches a debug console, with the command window it owns.
            if (fastdebug)
            {
                sim.Console = new Common.Debug.DebugConsole();
                new Commands(sim.Console, sim).Owner = sim.Console;
                // Removing the handler before adding it keeps a single subscription even when
                // Begin runs for a second or later sim.
                statusStrip.DoubleClick -= statusStrip_DoubleClick;
                statusStrip.DoubleClick += statusStrip_DoubleClick;
            }

            // The handlers are attached to the sim object now in the field, so each new or loaded
            // sim is hooked separately.
            sim.loadUpdate += new LoadUpdate(sim_loadUpdate);
            sim.failureScheduled += new FailureScheduled(sim_failureScheduled);

            sim.Prefs = Signals_Basic.Properties.Settings.Default;
            sim.timer.onResume += new OnResume(timer_onResume);
            sim.timer.onPause += new OnPause(timer_onPause);

            sim.timer.onMultiplierChange += new SpeedMultiplierChange(timer_onMultiplierChange);
            sim.onSimTimeChange += new OnSimTimeChange(sim_onSimTimeChange);
            sim.endSimulation += new EndSimulation(sim_endSimulation);

            sim.greasingAdded += new GreasingAdded(sim_greasingAdded);
            sim.workAdded += new RenviRen.Simulation.EngineeringWorkAdded(sim_workAdded);

            // Loading happens with the handlers already attached, so load progress reaches the
            // wait form.
            sim.Load(fastdebug);

            // Replaces any notebook left over from before so that notes belong to this sim; the
            // NoteBook property then returns this form.
            notebook = new RenviRen.UI.NoteForm(sim, this);
            // The menu switches to running-sim mode, with pause, spawn, close and save on and new
            // and load off; End reverses exactly these.
            pauseToolStripMenuItem.Enabled = true;
            spawnToolStripMenuItem.Enabled = true;
            closeToolStripMenuItem.Enabled = true;
            saveToolStripMenuItem.Enabled = true;
            newToolStripMenuItem.Enabled = false;
            loadToolStripMenuItem.Enabled = false;
            sim.Start();
            // The wait form is closed only after the sim has started; then the panel and the
            // communications form are placed.
            wf.Close();
            wf = null;
            sim.panel.Show();
            sim.salary.salaryChange += new RenviRen.UI.SalaryChange(salary_salaryChange);
            salaryLabel.ForeColor = System.Drawing.Color.Black;
            // The label starts with the current salary; later changes arrive through
            // salary_salaryChange.
            salaryLabel.Text = "   ƒ " + sim.salary.CurrentSalary.ToString();
            sim.panel.Left = 0;
            sim.panel.Top = 0;
            sim.panel.Visible = true;
            sim.commForm.Left = 0;
            // The communications form sits directly below the panel, so a panel 600 pixels high
            // puts its top at 600.
            sim.commForm.Top = sim.panel.Height;
            sim.commForm.OnSendToNotebook += new RenviRen.UI.OnSendItemToNotebook(commForm_OnSendToNotebook);
            salaryLabel.Visible = true;
            speedLabel.Visible = true;
            // Speed shows as a rounded multiplier; Math.Round rounds halves to even by default, so
            // 2.5 prints as " 2x " and 3.6 as " 4x ".
            speedLabel.Text = " " + Math.Round(sim.timer.SpeedMultiplier, 0).ToString() + "x ";
        }

        /// <summary>
        /// Raised by the sim when it finishes, and handled by the same teardown the Close menu item
        /// uses.
        /// </summary>
        void sim_endSimulation()
        {
            End();
        }

        /// <summary>
        /// Restores the normal colour and the current multiplier after a pause.
        /// </summary>
        void timer_onResume(object sender)
        {
            speedLabel.ForeColor = SystemColors.ControlText;
            speedLabel.Text = " " + Math.Round(sim.timer.SpeedMultiplier, 0).ToString() + "x ";
            simPaused = false;
        }

        /// <summary>
        /// Shows " 0x " in dark red while paused; blinkTimer_Tick then flashes the label between
        /// this red and the normal colour.
        /// </summary>
        void timer_onPause(object sender)
        {
            speedLabel.ForeColor = Color.FromArgb(0xb0, 0x17, 0x1f);
            speedLabel.Text = " 0x ";
            simPaused = true;
        }

        void timer_onMultiplierChange(object sender, double multiplier)
        {
            speedLabel.ForeColor = SystemColors.ControlText;
            speedLabel.Text = " " + Math.Round(multiplier, 0).ToString() + "x ";
        }

        void sim_failureScheduled(DateTime time)
        {
        }

        /// <summary>
        /// Adds the work item to the planned-works window: catenary earthing becomes type 0, and
        /// every other type is listed as a track possession with type 1.
        /// </summary>
        void sim_workAdded(RenviRen.GamePlay.EngineeringWorkItem sender)
        {
            String name = "";
            Int32 type = -1;

            if (sender.Type == RenviRen.GamePlay.EngineeringWorkType.CatenaryEarthing)
            {
                name = Loc.Get(12, "Catenary Earthing");
                type = 0;
            }
            else
            {
                name = Loc.Get(11, "Track Possession");
                type = 1;
            }

            // Goes through the FutureWorks property, which builds the window on first use; that
            // property returns null without a sim, and here the event comes from the sim already
            // held in the field.
            this.FutureWorks.Add(name, type, sender.StartTime, sender.EndTime, sender.Site.FriendlyName, sender.ID);
        }

        void sim_greasingAdded(RenviRen.GamePlay.Greasing sender)
        {
        }

        /// <summary>
        /// Progress values are forwarded only while the wait form exists; once Begin clears it,
        /// later updates are dropped.
        /// </summary>
        void sim_loadUpdate(double value)
        {
            if (wf != null)
                wf.SetPosition(value);
        }

        /// <summary>
        /// Negative balances turn the label red, while zero and above show black.
        /// </summary>
        void salary_salaryChange(int newValue)
        {
            if (newValue < 0)
                salaryLabel.ForeColor = Color.Red;
            else
                salaryLabel.ForeColor = Color.Black;
            salaryLabel.Text = "ƒ " + newValue.ToString();
        }

        /// <summary>
        /// Makes sure the notebook exists and is visible before passing the text on, since the
        /// notebook field is read directly after ShowNoteBook.
        /// </summary>
        void commForm_OnSendToNotebook(string text)
        {
            ShowNoteBook();
            notebook.Receive(text);
        }

        void sim_onViewDebug(object sender, string text)
        {
            DebugViewer viewer = new DebugViewer(sender, text);
            viewer.Width = 300;
            viewer.Show();
        }

        void sim_onSimTimeChange(object sender, Common.Helpers.TimeChangeEventArgs e)
        {
        }

        /// <summary>
        /// Takes the product name from the executable's version info for the window title and
        /// appends it to the About menu text.
        /// </summary>
        internal void Main_Load(object sender, EventArgs e)
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.Text = fvi.ProductName;
            this.aboutToolStripMenuItem.Text += " " + fvi.ProductName;
        }

        private void Main_Shown(object sender, EventArgs e)
        {
            // On the very first start the flag is cleared and saved before the settings dialog
            // opens, so the dialog appears only once even if it is cancelled.
            if (Signals_Basic.Properties.Settings.Default.AppFirstStart)
            {
                Signals_Basic.Properties.Settings.Default.AppFirstStart = false;
                Signals_Basic.Properties.Settings.Default.Save();

                ShowSettings(true);
            }

            // A normal start shows the modal Start dialog, which can create a sim through
            // createNewSim; fast debug goes straight to a new sim.
            if (!fastdebug)
            {
                startForm = new Start(this);
                startForm.createNewSim += new CreateNewSim(startForm_createNewSim);
                startForm.ShowDialog();
                startForm.Dispose();
            }
            else
            {
                InitNew();
            }
        }

        private void startForm_createNewSim()
        {
            InitNew();
        }

        /// <summary>
        /// Settings can only be edited while no sim runs; otherwise an information box with texts
        /// 61 and 62 appears.
        /// </summary>
        private void settingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (sim == null)
            {
                ShowSettings(false);
                 return;
            }

            MessageBox.Show(localization.Get(61), localization.Get(62), 
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// The first-start path passes true for WithLanguage and the menu path passes false.
        /// </summary>
        internal void ShowSettings(bool WithLanguage)
        {
            EditSettings ed = new EditSettings(this, WithLanguage);
            ed.StartPosition = FormStartPosition.CenterScreen;
            ed.BringToFront();
            ed.ShowDialog();
            ed.Dispose();
        }

        private void routesToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About ab = new About(this);
            ab.ShowDialog();
            ab.Dispose();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            End();
        }

        /// <summary>
        /// Tears down a running sim and then opens a fresh Start dialog; sim is set to null even
        /// when it already was, and the Start dialog opens either way.
        /// </summary>
        void End()
        {
            if (sim != null)
            {
                sim.Unload();
                pauseToolStripMenuItem.Enabled = false;
                spawnToolStripMenuItem.Enabled = false;
                closeToolStripMenuItem.Enabled = false;
                saveToolStripMenuItem.Enabled = false;
                newToolStripMenuItem.Enabled = true;
                loadToolStripMenuItem.Enabled = true;
                salaryLabel.Visible = false;
                speedLabel.Visible = false;

                // These calls go through the properties, which build a window if none exists yet
                // while sim is still set, so each Close call has a form to act on.
                NoteBook.Close();
                SalaryViewer.Close();
                FutureWorks.Close();
                CheatWindow.Close();
                // This one is closed through the field, so the window is not built only to be
                // closed.
                if (catenarySwitchesForm != null)
                    catenarySwitchesForm.Close();

                notebook = null;
                salaryViewer = null;
                futureWorks = null;
                cheatWindow = null;
                catenarySwitchesForm = null;
            }
            // Cleared after the child windows are closed, because the properties above return a
            // window only while sim is non-null.
            sim = null;

            Start ed = new Start(this);
            ed.createNewSim += new CreateNewSim(startForm_createNewSim);
            // The dialog is modal, so End does not return until the Start dialog closes; a new sim
            // started from it runs InitNew within this call.
            ed.ShowDialog();
            ed.Dispose();
        }

        /// <summary>
        /// Toggles between running and paused; it reads sim without a check and relies on the item
        /// being enabled by Begin and disabled by End.
        /// </summary>
        private void pauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim.timer.Paused)
            {
                sim.Start();
            }
            else
            {
                sim.Pause();
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InitNew();
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadExisting();
        }

        /// <summary>
        /// Reads a whole Sim from the file with BinaryFormatter, resolving each type name through
        /// SavedGameBinder; FileShare.None keeps other processes from opening the file while it is
        /// read.
        /// </summary>
        Sim DeserializeFromFile(String filename)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SavedGameBinder();
            Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
            // The root object must be a Sim, or the cast throws InvalidCastException.
            Sim loadedObj = (Sim)formatter.Deserialize(stream);
            stream.Flush();
            stream.Close();
            return loadedObj;
        }

        /// <summary>
        /// Lets a saved game make only the simulator's own types and the points they hold; any
        /// other type that a file names is refused before it is made.
        /// </summary>
        private class SavedGameBinder : SerializationBinder
        {
            /// <summary>
            /// The assembly name is not used: Point is matched by its full name, and any other name
            /// must be a type in the assembly that defines Sim.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = typeName == typeof(Point).FullName ? typeof(Point) : typeof(Sim).Assembly.GetType(typeName);
                if (type == null)
                    throw new SerializationException("A saved game cannot hold " + typeName + ".");
                return type;
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog adds ".sav" when the user types a name without an extension; cancelling
            // saves nothing.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.DefaultExt = "sav";
            dlg.Filter = "Saved Game Files|*.sav|All Files|*.*";
            dlg.Title = "Save Game";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.SerializeToFile(sim, dlg.FileName);
            }
        }

        /// <summary>
        /// Writes the sim with a plain BinaryFormatter; FileMode.Create overwrites any file of the
        /// same name.
        /// </summary>
        private void SerializeToFile(Sim sim, string filename)
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            formatter.Serialize(stream, sim);
            stream.Flush();
            stream.Close();
        }

        private void flankingToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        void flankDesigner_Disposed(object sender, EventArgs e)
        {
            sim.flanking = false;
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The sim is paused before the question is asked, so it does not keep running while
            // the box is open; the earlier state is remembered for a cancel.
            bool paused = false;
            if (sim != null)
            {
                paused = sim.timer.Paused;
                sim.timer.Pause();
            }

            // Only closes started by the user ask for confirmation; other close reasons, such as
            // Windows shutting down, go straight to unloading.
            if (e.CloseReason == CloseReason.UserClosing &&
                MessageBox.Show(localization.Get(2001, "Are you sure you want to quit?"), localization.Get(2000, "Quit?"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.Cancel = true; //cancel shutdown
            }

            if (sim != null)
            {
                //if we have a sim and we are definitely shutting down, do unload
                if (!e.Cancel)
                {
                    sim.Unload();
                }
                else 
                {
                    //if we are not definitiely shutting down, and we paused the sim, resume timer
                    if (!paused)
                        sim.timer.Start();
                }
            }
        }

        /// <summary>
        /// Opens a non-modal spawn window for the current sim, with no null check on sim.
        /// </summary>
        private void spawnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SpawnConsist sc = new SpawnConsist(sim);
            sc.Show();
        }

        private void simulationToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Each debug viewer gets an array built from one of the sim's collections plus a
            // title; like the others below, this handler reads sim without a null check.
            DebugViewer viewer = new DebugViewer(sim.consistList.ToArray(), "Consists");
            viewer.Show();
        }

        private void switchesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.switches.ToArray(), "Switches");
            viewer.Show();
        }

        private void startButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.signals.ToArray(), "Start Buttons");
            viewer.Show();
        }

        private void switchkeysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.switchKeys.ToArray(), "Switch Keys");
            viewer.Show();
        }

        private void tracksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.tracks.ToArray(), "Tracks");
            viewer.Show();
        }

        private void blocksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.sections.ToArray(), "Blocks");
            viewer.Show();
        }

        private void consoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sim's static fields are filled before the file dialog, with the same parent and resource
        /// sets that InitNew gives the Sim constructor; they are set even when the user cancels.
        /// </summary>
        internal void LoadExisting()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.DefaultExt = "sav";
            dlg.Filter = "Saved Game Files|*.sav|All Files|*.*";
            Sim.parent_static = this;
            Sim.rmPanel_static = new ResourceManager(Demo.ResourceManager.BaseName, System.Reflection.Assembly.GetExecutingAssembly());
            Sim.rmSystem_static = new ResourceManager(NX_Arnhem.ResourceManager.BaseName, System.Reflection.Assembly.GetExecutingAssembly());
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            // The wait form goes up before the file is read, and Begin closes it; the loaded sim
            // gets the current localization agent before Begin starts it.
            wf = new WaitForm(this);
            wf.Show();
            sim = this.DeserializeFromFile(dlg.FileName);
            sim.Loc = localization;
            Begin();
        }

        private void trainWaitingAtSignalToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourRequestAltTrackToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourNotifiesOfDelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbouToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        void c_OnResult(RenviRen.Comm.CommConversation.CommResult result)
        {
        }

        private void upcomingTrainsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void neighbourRequestsDirChangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void announcementButtonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.announcebuttons.ToArray(), "Announcement Buttons");
            viewer.Show();
        }

        private void routesToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.routeList.AsArray(), "Routes");
            viewer.Show();
        }

        private void statusBar_DoubleClick(object sender, EventArgs e)
        {

        }

        private void trackProfilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Profiles pr = new Profiles(sim);
            pr.Show();
        }

        private void volumeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The chosen volume is saved to the settings however the dialog closes, and it is
            // applied to a running sim at once.
            Volume vol = new Volume(Signals_Basic.Properties.Settings.Default.Volume);
            vol.ShowDialog();

            Signals_Basic.Properties.Settings.Default.Volume = vol.Vol;
            Signals_Basic.Properties.Settings.Default.Save();

            if (sim != null)
            {
                sim.soundManager.Volume = Signals_Basic.Properties.Settings.Default.Volume;
            }
        }

        private void notebookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                ShowNoteBook();
            }
            else
            {
                MessageBox.Show(localization.Get(60), localization.Get(62), 
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Goes through NoteBook, which returns null when no sim exists, so nothing is shown in
        /// that case.
        /// </summary>
        void ShowNoteBook()
        {
            if (NoteBook != null)
            {
                NoteBook.Show();
            }
        }

        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            if (sim != null)
            {
                Keys k = e.KeyData;
                
                // While the sim runs, every key press rewrites all the function-key, Escape and
                // Space flags, so only the key just pressed is true; KeyData includes modifiers,
                // so Shift+F1 leaves F1 false.
                if (!sim.timer.Paused)
                {
                    sim.SHIFT = e.Shift;
                    sim.CTRL = e.Control;
                    sim.ALT = e.Alt;
                    sim.F1 = (k == Keys.F1);
                    sim.F2 = (k == Keys.F2);
                    sim.F3 = (k == Keys.F3);
                    sim.F4 = (k == Keys.F4);
                    sim.F5 = (k == Keys.F5);
                    sim.F6 = (k == Keys.F6);
                    sim.F7 = (k == Keys.F7);
                    sim.F8 = (k == Keys.F8);
                    sim.F9 = (k == Keys.F9);
                    sim.F10 = (k == Keys.F10);
                    sim.F11 = (k == Keys.F11);
                    sim.F12 = (k == Keys.F12);
                    sim.Escape = (k == Keys.Escape);
                    sim.Space = (k == Keys.Space);
                }
                // P and the numeric-keypad minus and plus are tracked even while paused, so those
                // keys still reach the sim when its timer is stopped.
                sim.Minus = (k == Keys.Subtract);
                sim.P = (k == Keys.P);
                sim.Plus = (k == Keys.Add);
            }
        }

        private void Main_KeyUp(object sender, KeyEventArgs e)
        {
            if (sim != null)
            {
                Keys k = e.KeyData;

                // Releasing a key clears only its own flag and keeps the others, so releasing F2
                // while F1 is set leaves F1 true.
                if (!sim.timer.Paused)
                {
                    sim.SHIFT = e.Shift;
                    sim.CTRL = e.Control;
                    sim.ALT = e.Alt;
                    sim.F1 = (k != Keys.F1 && sim.F1);
                    sim.F2 = (k != Keys.F2 && sim.F2);
                    sim.F3 = (k != Keys.F3 && sim.F3);
                    sim.F4 = (k != Keys.F4 && sim.F4);
                    sim.F5 = (k != Keys.F5 && sim.F5);
                    sim.F6 = (k != Keys.F6 && sim.F6);
                    sim.F7 = (k != Keys.F7 && sim.F7);
                    sim.F8 = (k != Keys.F8 && sim.F8);
                    sim.F9 = (k != Keys.F9 && sim.F9);
                    sim.F10 = (k != Keys.F10 && sim.F10);
                    sim.F11 = (k != Keys.F11 && sim.F11);
                    sim.F12 = (k != Keys.F12 && sim.F12);
                    sim.Escape = (k != Keys.Escape && sim.Escape);
                    sim.Space = (k != Keys.Space && sim.Space);
                }
                // Kept outside the pause check to match KeyDown, so a P released while paused is
                // still cleared.
                sim.P = (k != Keys.P && sim.P);
                sim.Minus = (k != Keys.Subtract && sim.Minus);
                sim.Plus = (k != Keys.Add && sim.Plus);
            }
        }

        private void upcomingTrainsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The CheatWindow property builds its window whether or not a sim exists, so this
            // check is what keeps it from opening without a simulation.
            if (sim != null)
            {
                CheatWindow.Show();
            }
            else
            {
                MessageBox.Show(localization.Get(60), localization.Get(62), 
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                // SalaryViewer returns null without a sim, and this check covers that case.
                if (SalaryViewer != null)
                {
                    SalaryViewer.Show();
                }
            }
            else
            {
                MessageBox.Show(localization.Get(60), localization.Get(62), 
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void severeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FeedbackWindow fb = new FeedbackWindow(Loc.Get(13, "Game Over"), Loc.Get(14, "Grrr!"), 
                Loc.Get(15, "You endangered the lives of several workers!  \r\n\r\nYou're FIRED!"), FeedbackType.Severe);
            // The box is placed manually at half the size difference, so a 1000-wide main form and
            // a 400-wide box give Left 300.
            fb.StartPosition = FormStartPosition.Manual;
            fb.Left = (this.Width - fb.Width) / 2;
            fb.Top = (this.Height - fb.Height) / 2;
            fb.ShowDialog();
        }

        private void acceptableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FeedbackWindow fb = new FeedbackWindow(Loc.Get(16, "Good Job!"), Loc.Get(17, "OK"), 
                Loc.Get(18, "You've done your job as a railway dispatcher."), FeedbackType.Acceptable);
            fb.StartPosition = FormStartPosition.Manual;
            fb.Left = (this.Width - fb.Width) / 2;
            fb.Top = (this.Height - fb.Height) / 2;
            fb.ShowDialog();
        }

        private void warningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FeedbackWindow fb = new FeedbackWindow(Loc.Get(18, "Oh No!"), Loc.Get(19, "Hmmph!"), 
                Loc.Get(20, "You made a serious error - you're lucky you were not fired!"), FeedbackType.Warning);
            fb.StartPosition = FormStartPosition.Manual;
            fb.Left = (this.Width - fb.Width) / 2;
            fb.Top = (this.Height - fb.Height) / 2;
            fb.ShowDialog();
        }

        private void plannedEngineeringWorksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sim != null)
            {
                FutureWorks.Show();
            }
            else
            {
                // This handler's message text is written in directly rather than taken from the
                // localization agent.
                MessageBox.Show("This menu item is available when the simulation is running.", "Not Available", 
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void greaserRequestsSwitchThrownToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void requestStartOfPossessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void notifyEndOfPossessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void requestStartOfCatenaryEarthingToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void notifyEndOfCatenaryEarthingToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// While paused, each tick swaps the label between the normal colour and dark red, which
        /// makes it blink; otherwise the label is held at the normal colour.
        /// </summary>
        private void blinkTimer_Tick(object sender, EventArgs e)
        {
            if (sim != null)
            {
                if (simPaused)
                {
                    if (speedLabel.ForeColor == SystemColors.ControlText)
                        speedLabel.ForeColor = Color.FromArgb(0xb0, 0x17, 0x1f);
                    else
                        speedLabel.ForeColor = SystemColors.ControlText;
                }
                else
                    speedLabel.ForeColor = SystemColors.ControlText;
            }
        }

        private void spacer_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hooked only in fast-debug mode by Begin, where sim.Console was set.
        /// </summary>
        private void statusStrip_DoubleClick(object sender, EventArgs e)
        {
            if (sim != null)
            {
                sim.Console.Toggle();
            }
        }

        private void catenaryGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.catenaryGroups.ToArray(), "Catenary Groups");
            viewer.Show();
        }

        private void catenarySUPERGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DebugViewer viewer = new DebugViewer(sim.catenarySuperGroups.ToArray(), "Catenary SUPER Groups");
            viewer.Show();
        }
        private void manualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process proc = new Process();
                // Opens index.html in the folder named after the current language, so a language
                // value "en" opens en\index.html through the shell; any failure to start it is
                // ignored.
                proc.StartInfo.FileName = @localization.Language + @"\index.html";
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.Arguments = "";
                // Mono on Linux does not shell-open documents (it only runs programs), so the page
                // goes to xdg-open there.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    proc.StartInfo.Arguments = Path.Combine(localization.Language, "index.html");
                    proc.StartInfo.FileName = "xdg-open";
                }
                proc.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the first name GetFiles returns for *.key in the current directory; with no such
        /// file, keyValidated stays false and keyErrorCode stays empty.
        /// </summary>
        private void ValidateKey()
        {
            bool testKeyName			= false;
			bool testKeyProduct		= false;
			bool testKeyDate			= false;
			bool testDecrypted		= false;

			string[] keyfiles = System.IO.Directory.GetFiles(System.Environment.CurrentDirectory, "*.key");

			if (keyfiles.Length > 0)
			{
				string fn = keyfiles[0];

				if (System.IO.File.Exists(fn))
				{
					try
					{
						System.IO.FileInfo fi = new System.IO.FileInfo(fn);
						// The file's creation time is the date that the key's own date line is
						// compared against below.
						DateTime dt = fi.CreationTime;

						// -- un-read-only the license file (we will set it back when we are done with it for obvious security reasons)
						fi.IsReadOnly = false;

						Common.Crypto.RSADecryptor kd = new Common.Crypto.RSADecryptor();
						string keytext = "";

						// -- decrypt the registration key
						try
						{
							keytext = kd.GetLicenseData(fi.FullName);
							testDecrypted = true;
						}
						catch (Exception)
						{
							// A failed decrypt leaves keytext empty; splitting that gives one
							// empty line, so reading lines[1] below throws and the outer catch
							// records DecryptError.
							testDecrypted = false;
						}
						
						// -- set back to read-only for security purposes
						fi.IsReadOnly = true;


						// The key text is split on CRLF, and its lines are taken as name, email,
						// product, date and GUID in that order; fewer than five lines throws into
						// the outer catch.
						string[] lines = keytext.Split(new string[] {"\r\n"}, StringSplitOptions.None);

						this.regData = default(RegistrationData);
						this.regData.name		= lines[0];
						this.regData.email	= lines[1];
						this.regData.date		= lines[3];
						this.regData.guid		= lines[4];

						// DateTime.Parse uses the thread's current culture and throws on text it
						// cannot read, which also lands in the outer catch.
						DateTime encDate		= DateTime.Parse(this.regData.date);
						
						// The file must be named after the GUID line, so a GUID line "abc"
						// requires the file name abc.key.
						if (this.regData.guid + ".key" !=  fi.Name)
							testKeyName = false;
						else
							testKeyName = true;
						if (lines[2] != Application.ProductName)
							testKeyProduct = false;
						else
							testKeyProduct = true;
						// Compares the year, month, day, minute and second of the two dates; a
						// minute of 05 against 06 fails the check.
						if (encDate.Year != dt.Year || encDate.Month != dt.Month || encDate.Day != dt.Day || encDate.Minute != dt.Minute || encDate.Second != dt.Second)
							testKeyDate = false;
						else
							testKeyDate = true;

						this.keyValidated = testKeyName == true && testKeyProduct == true && testKeyDate == true;

						// These are checked in this order, with each later failure overwriting the
						// one before, so the priority runs decrypt, then product, then date, then
						// name.
						if (!testKeyName)
							this.keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.NameMismatch);

						if(!testKeyDate)
							this.keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DateMismatch);

						if(!testKeyProduct)
							this.keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.ProductMismatch);

						if(!testDecrypted)
							this.keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DecryptError);
					}
					catch (Exception)
					{
						// Any exception in reading, parsing or comparing ends here; keyValidated
						// stays false, since it is set only after every step above has succeeded.
						this.keyErrorCode = string.Format("{0:X}", (int)KeyErrorCodes.DecryptError);
					}
				}
			}
        }
        
        private void catenaryControlsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The catenary switches window is built on first use through the property and is shown
            // only when a sim exists.
            if (sim != null)
            {
                CatenarySwitchesForm.Show();
            }
            else
            {
                MessageBox.Show(localization.Get(60), 
                    localization.Get(62), 
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
