/*
 * Lets the user pick a simulation start date and time and the strength of each disruption before a
 * run, writing every choice straight into Settings.Default. Ten track bars carry the values, and
 * their handlers store the new value, switch the difficulty to Custom when the bars no longer
 * match a preset, and rebuild the summary text. Choosing a preset in the combo goes through the
 * Level setter, which moves all bars to that preset's values and saves them. HinderCustomCheck
 * suppresses the Custom switch while the setter moves bars one by one. The start button saves the
 * settings and closes the form with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Helpers;
using Signals_Basic.Properties;

namespace Signals_Basic.Forms
{
	public class SimConfig : Form
	{
		/// <summary>
		/// Preset positions for the ten bars, whose range is 0 to 100. Easy leaves every disruption
		/// at 0 but sets each delay proportion to 1, so the summary shows the three delay kinds at
		/// 33.3 % each. Medium and Difficult share the same weather value of 30.
		/// </summary>
		private const int Easy_EngineeringWorks = 0;
		private const int Easy_StationDwelling = 0;
		private const int Easy_SwitchGreasing = 0;
		private const int Easy_Irregularities = 0;
		private const int Easy_ExtraTrains = 0;
		private const int Easy_Weather = 0;
		private const int Easy_Delays = 0;
		private const int Easy_DelaySmall = 1;
		private const int Easy_DelayMedium = 1;
		private const int Easy_DelayLarge = 1;
		private const int Medium_EngineeringWorks = 20;
		private const int Medium_StationDwelling = 35;
		private const int Medium_SwitchGreasing = 25;
		private const int Medium_Irregularities = 25;
		private const int Medium_ExtraTrains = 25;
		private const int Medium_Weather = 30;
		private const int Medium_Delays = 35;
		private const int Medium_DelaySmall = 75;
		private const int Medium_DelayMedium = 50;
		private const int Medium_DelayLarge = 25;
		private const int Difficult_EngineeringWorks = 50;
		private const int Difficult_StationDwelling = 65;
		private const int Difficult_SwitchGreasing = 55;
		private const int Difficult_Irregularities = 55;
		private const int Difficult_ExtraTrains = 60;
		private const int Difficult_Weather = 30;
		private const int Difficult_Delays = 65;
		private const int Difficult_DelaySmall = 50;
		private const int Difficult_DelayMedium = 50;
		private const int Difficult_DelayLarge = 50;

		/// <summary>
		/// Source of every displayed string. Each Loc.Get call passes a numeric id together with
		/// English text.
		/// </summary>
		public LocalizationAgent localization;

		private IContainer components = null;
		private Button startButton;
		private TabControl tabControl1;
		private TabPage tabPage3;
		private TabPage tabPage4;
		private TabPage tabPage1;
		private GroupBox groupBox1;
		private Label label1;
		private ComboBox difficultyCombo;
		private TextBox summaryBox;
		private GroupBox groupBox5;
		private Label label2;
		private NumericUpDown minuteValue;
		private Label label3;
		private NumericUpDown hourValue;
		private MonthCalendar calendar;
		/// <summary>
		/// Backing store for SelectedDateTime. Only CalculateDateTime fills it, with the date,
		/// hour, minute and a random seconds value.
		/// </summary>
		private DateTime datetime;
		private Random rand;
		private Panel panel1;
		private Panel weatherPanel;
		private Label label32;
		private Label label33;
		private Label label34;
		private TrackBar weatherBar;
		private Label WeatherText;
		private Label ExtraTrainsText;
		private Panel extraTrainsPanel;
		private Label label29;
		private Label label30;
		private Label label31;
		private TrackBar extraTrainsBar;
		private Label IrregularitiesText;
		private Label LongerStationDwellingText;
		private Label SwitchGreasingText;
		private Panel irregularitiesPanel;
		private Label label24;
		private Label label25;
		private Label label26;
		private TrackBar irregularitiesBar;
		private Panel stationDwellingPanel;
		private Label label21;
		private Label label22;
		private Label label23;
		private TrackBar stationDwellingBar;
		private Panel switchGreasingPanel;
		private Label label15;
		private Label label16;
		private Label label17;
		private TrackBar switchGreasingBar;
		private Panel engineeringWorksPanel;
		private Label label12;
		private Label label13;
		private Label label14;
		private TrackBar engineeringWorksBar;
		private Label EngineeringWorksText;
		private Panel panel2;
		private Label label28;
		private GroupBox groupBox2;
		private Label label10;
		private TrackBar longDelayBar;
		private Label label7;
		private TrackBar mediumDelayBar;
		private Label label4;
		private TrackBar shortDelayBar;
		private Label label18;
		private Label label19;
		private Label label20;
		private TrackBar chanceDelaysBar;

		/// <summary>
		/// The numeric values double as combo box indexes: Easy 0, Medium 1, Difficult 2 and Custom
		/// 3 match the order in which the constructor adds the items. Level is cast to int to
		/// select an item, and the selected index is cast back to a level.
		/// </summary>
		public enum DifficultyLevel
		{
			Undefined = -1,
			Easy = 0,
			Medium = 1,
			Difficult = 2,
			Custom = 3
		}
		
		public Common.Helpers.LocalizationAgent Loc => localization;

		public int Weather
		{
			get => Settings.Default.PoorWeather;
			set => Settings.Default.PoorWeather = value;
		}

		public int ExtraTrains
		{
			get => Settings.Default.ExtraTrains;
			set => Settings.Default.ExtraTrains = value;
		}

		public int Irregularities
		{
			get => Settings.Default.Irregularities;
			set => Settings.Default.Irregularities = value;
		}

		public int StationDwelling
		{
			get => Settings.Default.StationDwelling;
			set => Settings.Default.StationDwelling = value;
		}

		public int EngineeringWorks
		{
			get => Settings.Default.EngineeringWorks;
			set => Settings.Default.EngineeringWorks = value;
		}

		public int SwitchGreasing
		{
			get => Settings.Default.SwitchGreasing;
			set => Settings.Default.SwitchGreasing = value;
		}

		/// <summary>
		/// While true, the bar change handlers skip their switch to Custom. The Level setter and
		/// the constructor raise it around batches of bar assignments, whose intermediate states
		/// match no preset.
		/// </summary>
		public bool HinderCustomCheck { get; set; }

		public bool IsEasy
		{
			get
			{
				// A preset matches only when all ten bar values equal its constants. The three
				// preset value sets differ, so at most one of IsEasy, IsMedium and IsDifficult can
				// be true at a time.
				var easy = engineeringWorksBar.Value == Easy_EngineeringWorks &&
				           stationDwellingBar.Value == Easy_StationDwelling &&
				           switchGreasingBar.Value == Easy_SwitchGreasing &&
				           irregularitiesBar.Value == Easy_Irregularities &&
				           extraTrainsBar.Value == Easy_ExtraTrains &&
				           weatherBar.Value == Easy_Weather &&
				           chanceDelaysBar.Value == Easy_Delays &&
				           shortDelayBar.Value == Easy_DelaySmall &&
				           mediumDelayBar.Value == Easy_DelayMedium &&
				           longDelayBar.Value == Easy_DelayLarge;
				return easy;
			}
		}

		public bool IsMedium
		{
			get
			{
				var medium = engineeringWorksBar.Value == Medium_EngineeringWorks &&
				             stationDwellingBar.Value == Medium_StationDwelling &&
				             switchGreasingBar.Value == Medium_SwitchGreasing &&
				             irregularitiesBar.Value == Medium_Irregularities &&
				             extraTrainsBar.Value == Medium_ExtraTrains &&
				             weatherBar.Value == Medium_Weather &&
				             chanceDelaysBar.Value == Medium_Delays &&
				             shortDelayBar.Value == Medium_DelaySmall &&
				             mediumDelayBar.Value == Medium_DelayMedium &&
				             longDelayBar.Value == Medium_DelayLarge;
				return medium;
			}
		}

		public bool IsDifficult
		{
			get
			{
				var difficult = engineeringWorksBar.Value == Difficult_EngineeringWorks &&
				                stationDwellingBar.Value == Difficult_StationDwelling &&
				                switchGreasingBar.Value == Difficult_SwitchGreasing &&
				                irregularitiesBar.Value == Difficult_Irregularities &&
				                extraTrainsBar.Value == Difficult_ExtraTrains &&
				                weatherBar.Value == Difficult_Weather &&
				                chanceDelaysBar.Value == Difficult_Delays &&
				                shortDelayBar.Value == Difficult_DelaySmall &&
				                mediumDelayBar.Value == Difficult_DelayMedium &&
				                longDelayBar.Value == Difficult_DelayLarge;
				return difficult;
			}
		}

		/// <summary>
		/// Derived purely from the current bar positions, not from Level, so it can be true while
		/// Level still names a preset.
		/// </summary>
		public bool IsCustom => !IsEasy && !IsMedium && !IsDifficult;

		/// <summary>
		/// Starts as Undefined, so the constructor's first assignment to Level always differs from
		/// it and runs the full setter body.
		/// </summary>
		private DifficultyLevel level = DifficultyLevel.Undefined;

		public DifficultyLevel Level
		{
			get => level;
			set
			{
				// Assigning the current level again does nothing, including no save. That stops
				// the combo handler and the bar handlers from re-applying a preset or re-saving on
				// every event.
				if (level != value)
				{
					// level is stored before the combo index is changed. The SelectedIndexChanged
					// handler that this change fires therefore finds Level already equal to the
					// new index and does not call the setter again.
					level = value;
					switch (level)
					{
						case DifficultyLevel.Easy:
							// Setting a bar's Value in code raises ValueChanged, and the three
							// delay-proportion bars handle that event. Without this flag, their
							// handlers would see a half-applied preset as custom and re-enter this
							// setter with Custom.
							HinderCustomCheck = true;
							engineeringWorksBar.Value = Easy_EngineeringWorks;
							stationDwellingBar.Value = Easy_StationDwelling;
							switchGreasingBar.Value = Easy_SwitchGreasing;
							irregularitiesBar.Value = Easy_Irregularities;
							extraTrainsBar.Value = Easy_ExtraTrains;
							weatherBar.Value = Easy_Weather;
							chanceDelaysBar.Value = Easy_Delays;
							shortDelayBar.Value = Easy_DelaySmall;
							mediumDelayBar.Value = Easy_DelayMedium;
							longDelayBar.Value = Easy_DelayLarge;
							HinderCustomCheck = false;
							difficultyCombo.SelectedIndex = (int)level;
							break;
						case DifficultyLevel.Medium:
							HinderCustomCheck = true;
							engineeringWorksBar.Value = Medium_EngineeringWorks;
							stationDwellingBar.Value = Medium_StationDwelling;
							switchGreasingBar.Value = Medium_SwitchGreasing;
							irregularitiesBar.Value = Medium_Irregularities;
							extraTrainsBar.Value = Medium_ExtraTrains;
							weatherBar.Value = Medium_Weather;
							chanceDelaysBar.Value = Medium_Delays;
							shortDelayBar.Value = Medium_DelaySmall;
							mediumDelayBar.Value = Medium_DelayMedium;
							longDelayBar.Value = Medium_DelayLarge;
							HinderCustomCheck = false;
							difficultyCombo.SelectedIndex = (int)level;
							break;
						case DifficultyLevel.Difficult:
							HinderCustomCheck = true;
							engineeringWorksBar.Value = Difficult_EngineeringWorks;
							stationDwellingBar.Value = Difficult_StationDwelling;
							switchGreasingBar.Value = Difficult_SwitchGreasing;
							irregularitiesBar.Value = Difficult_Irregularities;
							extraTrainsBar.Value = Difficult_ExtraTrains;
							weatherBar.Value = Difficult_Weather;
							chanceDelaysBar.Value = Difficult_Delays;
							shortDelayBar.Value = Difficult_DelaySmall;
							mediumDelayBar.Value = Difficult_DelayMedium;
							longDelayBar.Value = Difficult_DelayLarge;
							HinderCustomCheck = false;
							difficultyCombo.SelectedIndex = (int)level;
							break;
						// Custom leaves the bars where the user put them and only updates the
						// combo selection.
						case DifficultyLevel.Custom:
							difficultyCombo.SelectedIndex = (int)level;
							break;
					}
					// Copies the bar positions into the settings and saves them for every level,
					// because only the delay-proportion bars' handlers fire on programmatic
					// changes. The other bars' values would otherwise not reach the settings.
					Settings.Default.EngineeringWorks = engineeringWorksBar.Value;
					Settings.Default.SwitchGreasing = switchGreasingBar.Value;
					Settings.Default.Irregularities = irregularitiesBar.Value;
					Settings.Default.ExtraTrains = extraTrainsBar.Value;
					Settings.Default.PoorWeather = weatherBar.Value;
					Settings.Default.StationDwelling = stationDwellingBar.Value;
					Settings.Default.Delays = chanceDelaysBar.Value;
					Settings.Default.SmallDelays = shortDelayBar.Value;
					Settings.Default.MediumDelays = mediumDelayBar.Value;
					Settings.Default.LongDelays = longDelayBar.Value;
					Settings.Default.Save();
				}
			}
		}
		
		/// <summary>
		/// While true, CalculateDateTime ignores events from the calendar and the hour and minute
		/// fields. It starts true, so changes made during construction are not written back
		/// half-built.
		/// </summary>
		private bool ByPassDateUpdate = true;

		/// <summary>
		/// The order matters here. The date fields are filled while updates are bypassed, then one
		/// CalculateDateTime call builds and saves the start time. The bars are loaded from
		/// settings with the Custom check held off, and only then is the matching level derived
		/// from them.
		/// </summary>
		public SimConfig(LocalizationAgent localization, Main parent)
		{
			this.localization = localization;
			InitializeComponent();

			StartPosition = FormStartPosition.Manual;
			// Centres the form on the screen that holds the parent window. For example, a
			// 1920-wide work area at Left 0 and a 600-wide form give Left = 660. If the form is
			// wider than the area, Math.Abs makes the offset positive instead of negative: a
			// 2000-wide form gets Left = 40.
			var screen = Screen.FromHandle(parent.Handle);
			Left = Math.Abs((screen.WorkingArea.Width - Width) / 2) + screen.WorkingArea.Left;
			Top = Math.Abs((screen.WorkingArea.Height - Height) / 2) + screen.WorkingArea.Top;

			rand = new Random();

			// Setting SelectionStart and the hour and minute values raises their change events.
			// The bypass keeps each event from saving a date built from fields that are only
			// partly restored.
			ByPassDateUpdate = true;
			calendar.TodayDate = Settings.Default.StartDateTime;
			calendar.SelectionStart = calendar.TodayDate;
			calendar.SelectionEnd = calendar.TodayDate;
			hourValue.Value = Settings.Default.StartDateTime.Hour;
			minuteValue.Value = Settings.Default.StartDateTime.Minute;
			ByPassDateUpdate = false;

			CalculateDateTime();
			EngineeringWorksText.Visible = false;
			IrregularitiesText.Visible = false;
			LongerStationDwellingText.Visible = false;
			SwitchGreasingText.Visible = false;
			ExtraTrainsText.Visible = false;
			WeatherText.Visible = false;

			// The item order must follow the DifficultyLevel values, since combo indexes and
			// levels are converted into each other by casting.
			difficultyCombo.Items.Add(Loc.Get(38u, "Easy"));
			difficultyCombo.Items.Add(Loc.Get(39u, "Moderate"));
			difficultyCombo.Items.Add(Loc.Get(40u, "Expert"));
			difficultyCombo.Items.Add(Loc.Get(41u, "Custom"));

			HinderCustomCheck = true;
			engineeringWorksBar.Value = EngineeringWorks;
			weatherBar.Value = Weather;
			stationDwellingBar.Value = StationDwelling;
			irregularitiesBar.Value = Irregularities;
			extraTrainsBar.Value = ExtraTrains;
			switchGreasingBar.Value = SwitchGreasing;
			chanceDelaysBar.Value = Settings.Default.Delays;
			// The stored delay proportions are clamped into each bar's Minimum to Maximum range
			// before assignment. For example, a stored 150 becomes 100 on a bar with Maximum 100.
			shortDelayBar.Value = Math.Min(Math.Max(Settings.Default.SmallDelays, shortDelayBar.Minimum), shortDelayBar.Maximum);
			mediumDelayBar.Value = Math.Min(Math.Max(Settings.Default.MediumDelays, mediumDelayBar.Minimum), mediumDelayBar.Maximum);
			longDelayBar.Value = Math.Min(Math.Max(Settings.Default.LongDelays, longDelayBar.Minimum), longDelayBar.Maximum);
			HinderCustomCheck = false;

			// Only one of these four conditions can be true, so exactly one assignment runs. That
			// assignment goes through the setter, which also rewrites and saves all ten values.
			if (IsEasy) Level = DifficultyLevel.Easy;
			if (IsMedium) Level = DifficultyLevel.Medium;
			if (IsDifficult) Level = DifficultyLevel.Difficult;
			if (IsCustom) Level = DifficultyLevel.Custom;

			difficultyCombo.SelectedIndex = (int)Level;

			ShowSummary();
		}

		/// <summary>
		/// Rebuilds the read-only summary text from Settings.Default rather than from the bars.
		/// Each disruption is shown as a word band from ValueToString, and each delay kind is shown
		/// as its share of the three proportions.
		/// </summary>
		private void ShowSummary()
		{
			var summary = new System.Text.StringBuilder();
			summary.Append(Loc.Get(23u, "Engineering Works:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.EngineeringWorks));
			summary.Append(Loc.Get(24u, "Irregularities and Failures:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.Irregularities));
			summary.Append(Loc.Get(25u, "Switch Greasing:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.SwitchGreasing));
			summary.Append(Loc.Get(26u, "Station Dwelling Delays:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.StationDwelling));
			summary.Append(Loc.Get(27u, "Extra Trains:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.ExtraTrains));
			summary.Append(Loc.Get(28u, "Poor Weather:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.PoorWeather));
			summary.AppendLine();
			summary.Append(Loc.Get(29u, "Delays:") + "  ");
			summary.AppendLine(ValueToString(Settings.Default.Delays));
			summary.Append(Loc.Get(30u, "Proportion of Small Delays:") + "  ");
			// The share is value times 100 divided by the sum of the three proportions. With 75,
			// 50 and 25 (Medium) the sum is 150, so the lines read 50.0 %, 33.3 % and 16.7 %.
			double smallPercent = Settings.Default.SmallDelays * 100 / DelayDenominator();
			summary.AppendLine(smallPercent.ToString("0.0") + " %");
			summary.Append(Loc.Get(31u, "Proportion of Medium Delays:  "));
			double mediumPercent = Settings.Default.MediumDelays * 100 / DelayDenominator();
			summary.AppendLine(mediumPercent.ToString("0.0") + " %");
			summary.Append(Loc.Get(32u, "Proportion of Long Delays:  "));
			double longPercent = Settings.Default.LongDelays * 100 / DelayDenominator();
			summary.AppendLine(longPercent.ToString("0.0") + " %");

			summaryBox.Clear();
			summaryBox.Text = summary.ToString();
		}

		/// <summary>
		/// Returns the sum of the three delay proportions. If all three are 0, it returns 0.0001
		/// instead, so the summary divisions yield 0.0 % rather than dividing by zero.
		/// </summary>
		private double DelayDenominator()
		{
			double num = (Settings.Default.SmallDelays + Settings.Default.MediumDelays) + Settings.Default.LongDelays;
			if (num != 0)
			{
				return num;
			}
			return 0.0001;
		}

		/// <summary>
		/// Maps a 0 to 100 value to a word band: 0 is None, 1–25 Minimal, 26–50 Occasional, 51–75
		/// Frequent (the upper bound comes from Medium_DelaySmall) and above 75 Maximum. Negative
		/// values match no band and give an empty string.
		/// </summary>
		private string ValueToString(int value)
		{
			string str = "";
			if (value == 0)
			{
				str = Loc.Get(33u, "None");
			}
			if ((value > 0) && (value <= 25))
			{
				str = Loc.Get(34u, "Minimal");
			}
			if ((value > 25) && (value <= 50))
			{
				str = Loc.Get(35u, "Occasional");
			}
			if ((value > 50) && (value <= Medium_DelaySmall))
			{
				str = Loc.Get(36u, "Frequent");
			}
			if (value > Medium_DelaySmall)
			{
				str = Loc.Get(37u, "Maximum");
			}
			return str;
		}

		public DateTime SelectedDateTime
		{
			get => datetime;
			set => datetime = value;
		}

		/// <summary>
		/// Saves first, then sets DialogResult to OK, so a caller using ShowDialog receives OK
		/// after the settings are stored.
		/// </summary>
		private void startButton_Click(object sender, EventArgs e)
		{
			Hide();
			Settings.Default.Save();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void minuteValue_ValueChanged(object sender, EventArgs e)
		{
			CalculateDateTime();
		}

		private void hourValue_ValueChanged(object sender, EventArgs e)
		{
			CalculateDateTime();
		}

		private void calendar_DateSelected(object sender, DateRangeEventArgs e)
		{
			CalculateDateTime();
		}

		/// <summary>
		/// Combines the calendar's first selected date with the hour and minute fields. It then
		/// adds rand.Next(59) seconds, a value from 0 to 58, and stores and saves the result as the
		/// start time. For example, a selected 14 July with hour 8 and minute 30 gives 08:30:00
		/// plus the random seconds.
		/// </summary>
		private void CalculateDateTime()
		{
			if (!ByPassDateUpdate)
			{
				// .Date drops any time part the calendar selection carries, so the hours and
				// minutes are added to midnight.
				SelectedDateTime = calendar.SelectionStart.Date;
				SelectedDateTime = SelectedDateTime.AddHours(Convert.ToDouble(hourValue.Value));
				SelectedDateTime = SelectedDateTime.AddMinutes(Convert.ToDouble(minuteValue.Value));

				//seconds need to be random
				SelectedDateTime = SelectedDateTime.AddSeconds(rand.Next(59));

				Settings.Default.StartDateTime = SelectedDateTime;
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// Stores the chosen index as the difficulty and, if it differs from Level, applies that
		/// level through the setter. Picking a preset this way moves all the bars to it. The
		/// summary is rebuilt afterwards so it reflects the values the setter saved.
		/// </summary>
		private void difficultyCombo_SelectedValueChanged(object sender, EventArgs e)
		{
			Settings.Default.Difficulty = difficultyCombo.SelectedIndex;
            if ((int)Level != Settings.Default.Difficulty)
                Level = (DifficultyLevel)Settings.Default.Difficulty;
			ShowSummary();
		}

		/// <summary>
		/// Each panel's MouseEnter shows that panel's description label and hides the other five.
		/// The first label and the bar inside each panel are wired to the same handler, because
		/// moving onto a child control raises MouseLeave on the panel.
		/// </summary>
		private void engineeringWorksPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = true;
			SwitchGreasingText.Visible = false;
			LongerStationDwellingText.Visible = false;
			IrregularitiesText.Visible = false;
			WeatherText.Visible = false;
			ExtraTrainsText.Visible = false;
		}

		private void stationDwellingPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
			SwitchGreasingText.Visible = false;
			LongerStationDwellingText.Visible = true;
			IrregularitiesText.Visible = false;
			WeatherText.Visible = false;
			ExtraTrainsText.Visible = false;
		}

		private void switchGreasingPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
			SwitchGreasingText.Visible = true;
			LongerStationDwellingText.Visible = false;
			IrregularitiesText.Visible = false;
			WeatherText.Visible = false;
			ExtraTrainsText.Visible = false;
		}

		private void irregularitiesPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
			SwitchGreasingText.Visible = false;
			LongerStationDwellingText.Visible = false;
			IrregularitiesText.Visible = true;
			WeatherText.Visible = false;
			ExtraTrainsText.Visible = false;
		}

		/// <summary>
		/// Hides only this panel's own description. A description shown for another panel stays
		/// until its own MouseLeave fires or another panel is entered.
		/// </summary>
		private void engineeringWorksPanel_MouseLeave(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
		}
		private void stationDwellingPanel_MouseLeave(object sender, EventArgs e)
		{
			LongerStationDwellingText.Visible = false;
		}

		private void irregularitiesPanel_MouseLeave(object sender, EventArgs e)
		{
			IrregularitiesText.Visible = false;
		}
		
		private void switchGreasingPanel_MouseLeave(object sender, EventArgs e)
		{
			SwitchGreasingText.Visible = false;
		}

		/// <summary>
		/// This is the pattern shared by all the bar handlers: write the value to settings, switch
		/// to Custom if the bars no longer match a preset, then refresh the summary. This bar is
		/// wired to Scroll, so it runs only on user input and not when code sets Value.
		/// </summary>
		private void engineeringWorksBar_ValueChanged(object sender, EventArgs e)
		{
			EngineeringWorks = engineeringWorksBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void SetToCustom()
		{
			Settings.Default.Difficulty = (int)DifficultyLevel.Custom;
			Settings.Default.Save();
			Level = (DifficultyLevel)Settings.Default.Difficulty;
			ShowSummary();
		}

		private void stationDwellingBar_ValueChanged(object sender, EventArgs e)
		{
			StationDwelling = stationDwellingBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void switchGreasingBar_ValueChanged(object sender, EventArgs e)
		{
			SwitchGreasing = switchGreasingBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void irregularitiesBar_ValueChanged(object sender, EventArgs e)
		{
			Irregularities = irregularitiesBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		/// <summary>
		/// The three delay-proportion handlers are wired to ValueChanged, so they also run when the
		/// Level setter or the constructor assigns Value. HinderCustomCheck is what keeps those
		/// runs from forcing Custom.
		/// </summary>
		private void shortDelayBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.SmallDelays = shortDelayBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void mediumDelayBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.MediumDelays = mediumDelayBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void longDelayBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.LongDelays = longDelayBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		/// <summary>
		/// Wired to Scroll like the six disruption bars, so programmatic changes to this bar reach
		/// the settings only through the Level setter's save.
		/// </summary>
		private void chanceDelaysBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.Delays = chanceDelaysBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void extraTrainsBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.ExtraTrains = extraTrainsBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void weatherBar_ValueChanged(object sender, EventArgs e)
		{
			Settings.Default.PoorWeather = weatherBar.Value;
			if (IsCustom && !HinderCustomCheck) Level = DifficultyLevel.Custom;
			ShowSummary();
		}

		private void extraTrainsPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
			SwitchGreasingText.Visible = false;
			LongerStationDwellingText.Visible = false;
			IrregularitiesText.Visible = false;
			WeatherText.Visible = false;
			ExtraTrainsText.Visible = true;
		}

		private void weatherPanel_MouseEnter(object sender, EventArgs e)
		{
			EngineeringWorksText.Visible = false;
			SwitchGreasingText.Visible = false;
			LongerStationDwellingText.Visible = false;
			IrregularitiesText.Visible = false;
			WeatherText.Visible = true;
			ExtraTrainsText.Visible = false;
		}

		private void weatherPanel_MouseLeave(object sender, EventArgs e)
		{
			WeatherText.Visible = false;
		}

		private void IrregularitiesText_Click(object sender, EventArgs e)
		{

		}

		private void extraTrainsPanel_MouseLeave(object sender, EventArgs e)
		{
			ExtraTrainsText.Visible = false;
		}

		/// <summary>
		/// Disposes the designer component container when disposing is true, then lets the base
		/// form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds three tabs: start date and difficulty, the six disruption bars with hover
		/// descriptions, and the delay chance and proportions. Text, positions and sizes come from
		/// the form's resources through ApplyResources. The delay-proportion bars get initial
		/// values of 30, 20 and 5 before their ValueChanged handlers are attached, so those
		/// assignments raise no handler. Each bar runs from 0 to 100 with ticks and small steps of
		/// 5.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SimConfig));
			startButton = new Button();
			tabControl1 = new TabControl();
			tabPage1 = new TabPage();
			groupBox1 = new GroupBox();
			label1 = new Label();
			difficultyCombo = new ComboBox();
			summaryBox = new TextBox();
			groupBox5 = new GroupBox();
			label2 = new Label();
			minuteValue = new NumericUpDown();
			label3 = new Label();
			hourValue = new NumericUpDown();
			calendar = new MonthCalendar();
			tabPage3 = new TabPage();
			panel1 = new Panel();
			engineeringWorksPanel = new Panel();
			label12 = new Label();
			label13 = new Label();
			label14 = new Label();
			engineeringWorksBar = new TrackBar();
			weatherPanel = new Panel();
			label32 = new Label();
			label33 = new Label();
			label34 = new Label();
			weatherBar = new TrackBar();
			WeatherText = new Label();
			ExtraTrainsText = new Label();
			extraTrainsPanel = new Panel();
			label29 = new Label();
			label30 = new Label();
			label31 = new Label();
			extraTrainsBar = new TrackBar();
			IrregularitiesText = new Label();
			LongerStationDwellingText = new Label();
			SwitchGreasingText = new Label();
			irregularitiesPanel = new Panel();
			label24 = new Label();
			label25 = new Label();
			label26 = new Label();
			irregularitiesBar = new TrackBar();
			stationDwellingPanel = new Panel();
			label21 = new Label();
			label22 = new Label();
			label23 = new Label();
			stationDwellingBar = new TrackBar();
			switchGreasingPanel = new Panel();
			label15 = new Label();
			label16 = new Label();
			label17 = new Label();
			switchGreasingBar = new TrackBar();
			EngineeringWorksText = new Label();
			tabPage4 = new TabPage();
			panel2 = new Panel();
			label28 = new Label();
			groupBox2 = new GroupBox();
			label10 = new Label();
			longDelayBar = new TrackBar();
			label7 = new Label();
			mediumDelayBar = new TrackBar();
			label4 = new Label();
			shortDelayBar = new TrackBar();
			label18 = new Label();
			label19 = new Label();
			label20 = new Label();
			chanceDelaysBar = new TrackBar();
			tabControl1.SuspendLayout();
			tabPage1.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBox5.SuspendLayout();
			((ISupportInitialize)minuteValue).BeginInit();
			((ISupportInitialize)hourValue).BeginInit();
			tabPage3.SuspendLayout();
			panel1.SuspendLayout();
			engineeringWorksPanel.SuspendLayout();
			((ISupportInitialize)engineeringWorksBar).BeginInit();
			weatherPanel.SuspendLayout();
			((ISupportInitialize)weatherBar).BeginInit();
			extraTrainsPanel.SuspendLayout();
			((ISupportInitialize)extraTrainsBar).BeginInit();
			irregularitiesPanel.SuspendLayout();
			((ISupportInitialize)irregularitiesBar).BeginInit();
			stationDwellingPanel.SuspendLayout();
			((ISupportInitialize)stationDwellingBar).BeginInit();
			switchGreasingPanel.SuspendLayout();
			((ISupportInitialize)switchGreasingBar).BeginInit();
			tabPage4.SuspendLayout();
			panel2.SuspendLayout();
			groupBox2.SuspendLayout();
			((ISupportInitialize)longDelayBar).BeginInit();
			((ISupportInitialize)mediumDelayBar).BeginInit();
			((ISupportInitialize)shortDelayBar).BeginInit();
			((ISupportInitialize)chanceDelaysBar).BeginInit();
			SuspendLayout();
			// 
			// startButton
			// 
			resources.ApplyResources(startButton, "startButton");
			startButton.Name = "startButton";
			startButton.UseVisualStyleBackColor = true;
			startButton.Click += new EventHandler(startButton_Click);
			// 
			// tabControl1
			// 
			tabControl1.Controls.Add(tabPage1);
			tabControl1.Controls.Add(tabPage3);
			tabControl1.Controls.Add(tabPage4);
			resources.ApplyResources(tabControl1, "tabControl1");
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			tabPage1.Controls.Add(groupBox1);
			tabPage1.Controls.Add(groupBox5);
			resources.ApplyResources(tabPage1, "tabPage1");
			tabPage1.Name = "tabPage1";
			tabPage1.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(label1);
			groupBox1.Controls.Add(difficultyCombo);
			groupBox1.Controls.Add(summaryBox);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// difficultyCombo
			// 
			difficultyCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			difficultyCombo.FormattingEnabled = true;
			resources.ApplyResources(difficultyCombo, "difficultyCombo");
			difficultyCombo.Name = "difficultyCombo";
			difficultyCombo.SelectedIndexChanged += new EventHandler(difficultyCombo_SelectedValueChanged);
			// 
			// summaryBox
			// 
			summaryBox.BackColor = SystemColors.Window;
			resources.ApplyResources(summaryBox, "summaryBox");
			summaryBox.Name = "summaryBox";
			summaryBox.ReadOnly = true;
			// 
			// groupBox5
			// 
			groupBox5.Controls.Add(label2);
			groupBox5.Controls.Add(minuteValue);
			groupBox5.Controls.Add(label3);
			groupBox5.Controls.Add(hourValue);
			groupBox5.Controls.Add(calendar);
			resources.ApplyResources(groupBox5, "groupBox5");
			groupBox5.Name = "groupBox5";
			groupBox5.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// minuteValue
			// 
			resources.ApplyResources(minuteValue, "minuteValue");
			minuteValue.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
			minuteValue.Name = "minuteValue";
			minuteValue.ValueChanged += new EventHandler(minuteValue_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// hourValue
			// 
			resources.ApplyResources(hourValue, "hourValue");
			hourValue.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
			hourValue.Name = "hourValue";
			hourValue.Value = new decimal(new int[] { 12, 0, 0, 0 });
			hourValue.ValueChanged += new EventHandler(hourValue_ValueChanged);
			// 
			// calendar
			// 
			calendar.BackColor = SystemColors.ControlLightLight;
			resources.ApplyResources(calendar, "calendar");
			calendar.Name = "calendar";
			calendar.ShowToday = false;
			calendar.TitleBackColor = SystemColors.AppWorkspace;
			calendar.TitleForeColor = SystemColors.Control;
			calendar.TodayDate = new DateTime(1965, 7, 14, 0, 0, 0, 0);
			calendar.DateChanged += new DateRangeEventHandler(calendar_DateSelected);
			// 
			// tabPage3
			// 
			tabPage3.Controls.Add(panel1);
			resources.ApplyResources(tabPage3, "tabPage3");
			tabPage3.Name = "tabPage3";
			tabPage3.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			panel1.BackColor = SystemColors.Control;
			panel1.BorderStyle = BorderStyle.FixedSingle;
			panel1.Controls.Add(engineeringWorksPanel);
			panel1.Controls.Add(weatherPanel);
			panel1.Controls.Add(WeatherText);
			panel1.Controls.Add(ExtraTrainsText);
			panel1.Controls.Add(extraTrainsPanel);
			panel1.Controls.Add(IrregularitiesText);
			panel1.Controls.Add(LongerStationDwellingText);
			panel1.Controls.Add(SwitchGreasingText);
			panel1.Controls.Add(irregularitiesPanel);
			panel1.Controls.Add(stationDwellingPanel);
			panel1.Controls.Add(switchGreasingPanel);
			panel1.Controls.Add(EngineeringWorksText);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// engineeringWorksPanel
			// 
			engineeringWorksPanel.Controls.Add(label12);
			engineeringWorksPanel.Controls.Add(label13);
			engineeringWorksPanel.Controls.Add(label14);
			engineeringWorksPanel.Controls.Add(engineeringWorksBar);
			resources.ApplyResources(engineeringWorksPanel, "engineeringWorksPanel");
			engineeringWorksPanel.Name = "engineeringWorksPanel";
			engineeringWorksPanel.MouseLeave += new EventHandler(engineeringWorksPanel_MouseLeave);
			engineeringWorksPanel.MouseEnter += new EventHandler(engineeringWorksPanel_MouseEnter);
			// 
			// label12
			// 
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			label12.MouseEnter += new EventHandler(engineeringWorksPanel_MouseEnter);
			// 
			// label13
			// 
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			// 
			// label14
			// 
			resources.ApplyResources(label14, "label14");
			label14.Name = "label14";
			// 
			// engineeringWorksBar
			// 
			engineeringWorksBar.BackColor = SystemColors.Control;
			resources.ApplyResources(engineeringWorksBar, "engineeringWorksBar");
			engineeringWorksBar.Maximum = 100;
			engineeringWorksBar.Name = "engineeringWorksBar";
			engineeringWorksBar.SmallChange = 5;
			engineeringWorksBar.TickFrequency = 5;
			engineeringWorksBar.Scroll += new EventHandler(engineeringWorksBar_ValueChanged);
			engineeringWorksBar.MouseEnter += new EventHandler(engineeringWorksPanel_MouseEnter);
			// 
			// weatherPanel
			// 
			weatherPanel.Controls.Add(label32);
			weatherPanel.Controls.Add(label33);
			weatherPanel.Controls.Add(label34);
			weatherPanel.Controls.Add(weatherBar);
			resources.ApplyResources(weatherPanel, "weatherPanel");
			weatherPanel.Name = "weatherPanel";
			weatherPanel.MouseLeave += new EventHandler(weatherPanel_MouseLeave);
			weatherPanel.MouseEnter += new EventHandler(weatherPanel_MouseEnter);
			// 
			// label32
			// 
			resources.ApplyResources(label32, "label32");
			label32.Name = "label32";
			label32.MouseEnter += new EventHandler(weatherPanel_MouseEnter);
			// 
			// label33
			// 
			resources.ApplyResources(label33, "label33");
			label33.Name = "label33";
			// 
			// label34
			// 
			resources.ApplyResources(label34, "label34");
			label34.Name = "label34";
			// 
			// weatherBar
			// 
			weatherBar.BackColor = SystemColors.Control;
			resources.ApplyResources(weatherBar, "weatherBar");
			weatherBar.Maximum = 100;
			weatherBar.Name = "weatherBar";
			weatherBar.SmallChange = 5;
			weatherBar.TickFrequency = 5;
			weatherBar.MouseLeave += new EventHandler(weatherPanel_MouseLeave);
			weatherBar.Scroll += new EventHandler(weatherBar_ValueChanged);
			weatherBar.MouseEnter += new EventHandler(weatherPanel_MouseEnter);
			// 
			// WeatherText
			// 
			WeatherText.BackColor = Color.Transparent;
			resources.ApplyResources(WeatherText, "WeatherText");
			WeatherText.Name = "WeatherText";
			// 
			// ExtraTrainsText
			// 
			ExtraTrainsText.BackColor = Color.Transparent;
			resources.ApplyResources(ExtraTrainsText, "ExtraTrainsText");
			ExtraTrainsText.Name = "ExtraTrainsText";
			// 
			// extraTrainsPanel
			// 
			extraTrainsPanel.Controls.Add(label29);
			extraTrainsPanel.Controls.Add(label30);
			extraTrainsPanel.Controls.Add(label31);
			extraTrainsPanel.Controls.Add(extraTrainsBar);
			resources.ApplyResources(extraTrainsPanel, "extraTrainsPanel");
			extraTrainsPanel.Name = "extraTrainsPanel";
			extraTrainsPanel.MouseLeave += new EventHandler(extraTrainsPanel_MouseLeave);
			extraTrainsPanel.MouseEnter += new EventHandler(extraTrainsPanel_MouseEnter);
			// 
			// label29
			// 
			resources.ApplyResources(label29, "label29");
			label29.Name = "label29";
			label29.MouseEnter += new EventHandler(extraTrainsPanel_MouseEnter);
			// 
			// label30
			// 
			resources.ApplyResources(label30, "label30");
			label30.Name = "label30";
			// 
			// label31
			// 
			resources.ApplyResources(label31, "label31");
			label31.Name = "label31";
			// 
			// extraTrainsBar
			// 
			extraTrainsBar.BackColor = SystemColors.Control;
			resources.ApplyResources(extraTrainsBar, "extraTrainsBar");
			extraTrainsBar.Maximum = 100;
			extraTrainsBar.Name = "extraTrainsBar";
			extraTrainsBar.SmallChange = 5;
			extraTrainsBar.TickFrequency = 5;
			extraTrainsBar.Scroll += new EventHandler(extraTrainsBar_ValueChanged);
			extraTrainsBar.MouseEnter += new EventHandler(extraTrainsPanel_MouseEnter);
			// 
			// IrregularitiesText
			// 
			IrregularitiesText.BackColor = Color.Transparent;
			resources.ApplyResources(IrregularitiesText, "IrregularitiesText");
			IrregularitiesText.Name = "IrregularitiesText";
			// 
			// LongerStationDwellingText
			// 
			LongerStationDwellingText.BackColor = Color.Transparent;
			resources.ApplyResources(LongerStationDwellingText, "LongerStationDwellingText");
			LongerStationDwellingText.Name = "LongerStationDwellingText";
			// 
			// SwitchGreasingText
			// 
			SwitchGreasingText.BackColor = Color.Transparent;
			resources.ApplyResources(SwitchGreasingText, "SwitchGreasingText");
			SwitchGreasingText.Name = "SwitchGreasingText";
			// 
			// irregularitiesPanel
			// 
			irregularitiesPanel.Controls.Add(label24);
			irregularitiesPanel.Controls.Add(label25);
			irregularitiesPanel.Controls.Add(label26);
			irregularitiesPanel.Controls.Add(irregularitiesBar);
			resources.ApplyResources(irregularitiesPanel, "irregularitiesPanel");
			irregularitiesPanel.Name = "irregularitiesPanel";
			irregularitiesPanel.MouseLeave += new EventHandler(irregularitiesPanel_MouseLeave);
			irregularitiesPanel.MouseEnter += new EventHandler(irregularitiesPanel_MouseEnter);
			// 
			// label24
			// 
			resources.ApplyResources(label24, "label24");
			label24.Name = "label24";
			label24.MouseEnter += new EventHandler(irregularitiesPanel_MouseEnter);
			// 
			// label25
			// 
			resources.ApplyResources(label25, "label25");
			label25.Name = "label25";
			// 
			// label26
			// 
			resources.ApplyResources(label26, "label26");
			label26.Name = "label26";
			// 
			// irregularitiesBar
			// 
			irregularitiesBar.BackColor = SystemColors.Control;
			resources.ApplyResources(irregularitiesBar, "irregularitiesBar");
			irregularitiesBar.Maximum = 100;
			irregularitiesBar.Name = "irregularitiesBar";
			irregularitiesBar.SmallChange = 5;
			irregularitiesBar.TickFrequency = 5;
			irregularitiesBar.Scroll += new EventHandler(irregularitiesBar_ValueChanged);
			irregularitiesBar.MouseEnter += new EventHandler(irregularitiesPanel_MouseEnter);
			// 
			// stationDwellingPanel
			// 
			stationDwellingPanel.Controls.Add(label21);
			stationDwellingPanel.Controls.Add(label22);
			stationDwellingPanel.Controls.Add(label23);
			stationDwellingPanel.Controls.Add(stationDwellingBar);
			resources.ApplyResources(stationDwellingPanel, "stationDwellingPanel");
			stationDwellingPanel.Name = "stationDwellingPanel";
			stationDwellingPanel.MouseLeave += new EventHandler(stationDwellingPanel_MouseLeave);
			stationDwellingPanel.MouseEnter += new EventHandler(stationDwellingPanel_MouseEnter);
			// 
			// label21
			// 
			resources.ApplyResources(label21, "label21");
			label21.Name = "label21";
			label21.MouseEnter += new EventHandler(stationDwellingPanel_MouseEnter);
			// 
			// label22
			// 
			resources.ApplyResources(label22, "label22");
			label22.Name = "label22";
			// 
			// label23
			// 
			resources.ApplyResources(label23, "label23");
			label23.Name = "label23";
			// 
			// stationDwellingBar
			// 
			stationDwellingBar.BackColor = SystemColors.Control;
			resources.ApplyResources(stationDwellingBar, "stationDwellingBar");
			stationDwellingBar.Maximum = 100;
			stationDwellingBar.Name = "stationDwellingBar";
			stationDwellingBar.SmallChange = 5;
			stationDwellingBar.TickFrequency = 5;
			stationDwellingBar.Scroll += new EventHandler(stationDwellingBar_ValueChanged);
			stationDwellingBar.MouseEnter += new EventHandler(stationDwellingPanel_MouseEnter);
			// 
			// switchGreasingPanel
			// 
			switchGreasingPanel.Controls.Add(label15);
			switchGreasingPanel.Controls.Add(label16);
			switchGreasingPanel.Controls.Add(label17);
			switchGreasingPanel.Controls.Add(switchGreasingBar);
			resources.ApplyResources(switchGreasingPanel, "switchGreasingPanel");
			switchGreasingPanel.Name = "switchGreasingPanel";
			switchGreasingPanel.MouseLeave += new EventHandler(switchGreasingPanel_MouseLeave);
			switchGreasingPanel.MouseEnter += new EventHandler(switchGreasingPanel_MouseEnter);
			// 
			// label15
			// 
			resources.ApplyResources(label15, "label15");
			label15.Name = "label15";
			label15.MouseEnter += new EventHandler(switchGreasingPanel_MouseEnter);
			// 
			// label16
			// 
			resources.ApplyResources(label16, "label16");
			label16.Name = "label16";
			// 
			// label17
			// 
			resources.ApplyResources(label17, "label17");
			label17.Name = "label17";
			// 
			// switchGreasingBar
			// 
			switchGreasingBar.BackColor = SystemColors.Control;
			resources.ApplyResources(switchGreasingBar, "switchGreasingBar");
			switchGreasingBar.Maximum = 100;
			switchGreasingBar.Name = "switchGreasingBar";
			switchGreasingBar.SmallChange = 5;
			switchGreasingBar.TickFrequency = 5;
			switchGreasingBar.Scroll += new EventHandler(switchGreasingBar_ValueChanged);
			switchGreasingBar.MouseEnter += new EventHandler(switchGreasingPanel_MouseEnter);
			// 
			// EngineeringWorksText
			// 
			EngineeringWorksText.BackColor = Color.Transparent;
			resources.ApplyResources(EngineeringWorksText, "EngineeringWorksText");
			EngineeringWorksText.Name = "EngineeringWorksText";
			// 
			// tabPage4
			// 
			tabPage4.Controls.Add(panel2);
			resources.ApplyResources(tabPage4, "tabPage4");
			tabPage4.Name = "tabPage4";
			tabPage4.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			panel2.BackColor = SystemColors.Control;
			panel2.BorderStyle = BorderStyle.FixedSingle;
			panel2.Controls.Add(label28);
			panel2.Controls.Add(groupBox2);
			panel2.Controls.Add(label18);
			panel2.Controls.Add(label19);
			panel2.Controls.Add(label20);
			panel2.Controls.Add(chanceDelaysBar);
			resources.ApplyResources(panel2, "panel2");
			panel2.Name = "panel2";
			// 
			// label28
			// 
			resources.ApplyResources(label28, "label28");
			label28.Name = "label28";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(label10);
			groupBox2.Controls.Add(longDelayBar);
			groupBox2.Controls.Add(label7);
			groupBox2.Controls.Add(mediumDelayBar);
			groupBox2.Controls.Add(label4);
			groupBox2.Controls.Add(shortDelayBar);
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// label10
			// 
			resources.ApplyResources(label10, "label10");
			label10.Name = "label10";
			// 
			// longDelayBar
			// 
			longDelayBar.BackColor = SystemColors.Control;
			resources.ApplyResources(longDelayBar, "longDelayBar");
			longDelayBar.Maximum = 100;
			longDelayBar.Name = "longDelayBar";
			longDelayBar.SmallChange = 5;
			longDelayBar.TickFrequency = 5;
			longDelayBar.Value = 5;
			longDelayBar.ValueChanged += new EventHandler(longDelayBar_ValueChanged);
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// 
			// mediumDelayBar
			// 
			mediumDelayBar.BackColor = SystemColors.Control;
			resources.ApplyResources(mediumDelayBar, "mediumDelayBar");
			mediumDelayBar.Maximum = 100;
			mediumDelayBar.Name = "mediumDelayBar";
			mediumDelayBar.SmallChange = 5;
			mediumDelayBar.TickFrequency = 5;
			mediumDelayBar.Value = 20;
			mediumDelayBar.ValueChanged += new EventHandler(mediumDelayBar_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// shortDelayBar
			// 
			shortDelayBar.BackColor = SystemColors.Control;
			resources.ApplyResources(shortDelayBar, "shortDelayBar");
			shortDelayBar.Maximum = 100;
			shortDelayBar.Name = "shortDelayBar";
			shortDelayBar.SmallChange = 5;
			shortDelayBar.TickFrequency = 5;
			shortDelayBar.Value = 30;
			shortDelayBar.ValueChanged += new EventHandler(shortDelayBar_ValueChanged);
			// 
			// label18
			// 
			resources.ApplyResources(label18, "label18");
			label18.Name = "label18";
			// 
			// label19
			// 
			resources.ApplyResources(label19, "label19");
			label19.Name = "label19";
			// 
			// label20
			// 
			resources.ApplyResources(label20, "label20");
			label20.Name = "label20";
			// 
			// chanceDelaysBar
			// 
			chanceDelaysBar.BackColor = SystemColors.Control;
			resources.ApplyResources(chanceDelaysBar, "chanceDelaysBar");
			chanceDelaysBar.Maximum = 100;
			chanceDelaysBar.Name = "chanceDelaysBar";
			chanceDelaysBar.SmallChange = 5;
			chanceDelaysBar.TickFrequency = 5;
			chanceDelaysBar.Scroll += new EventHandler(chanceDelaysBar_ValueChanged);
			// 
			// SimConfig
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = SystemColors.Control;
			ControlBox = false;
			Controls.Add(tabControl1);
			Controls.Add(startButton);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SimConfig";
			ShowIcon = false;
			ShowInTaskbar = false;
			TopMost = true;
			tabControl1.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox5.ResumeLayout(false);
			groupBox5.PerformLayout();
			((ISupportInitialize)minuteValue).EndInit();
			((ISupportInitialize)hourValue).EndInit();
			tabPage3.ResumeLayout(false);
			panel1.ResumeLayout(false);
			engineeringWorksPanel.ResumeLayout(false);
			engineeringWorksPanel.PerformLayout();
			((ISupportInitialize)engineeringWorksBar).EndInit();
			weatherPanel.ResumeLayout(false);
			weatherPanel.PerformLayout();
			((ISupportInitialize)weatherBar).EndInit();
			extraTrainsPanel.ResumeLayout(false);
			extraTrainsPanel.PerformLayout();
			((ISupportInitialize)extraTrainsBar).EndInit();
			irregularitiesPanel.ResumeLayout(false);
			irregularitiesPanel.PerformLayout();
			((ISupportInitialize)irregularitiesBar).EndInit();
			stationDwellingPanel.ResumeLayout(false);
			stationDwellingPanel.PerformLayout();
			((ISupportInitialize)stationDwellingBar).EndInit();
			switchGreasingPanel.ResumeLayout(false);
			switchGreasingPanel.PerformLayout();
			((ISupportInitialize)switchGreasingBar).EndInit();
			tabPage4.ResumeLayout(false);
			panel2.ResumeLayout(false);
			panel2.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			((ISupportInitialize)longDelayBar).EndInit();
			((ISupportInitialize)mediumDelayBar).EndInit();
			((ISupportInitialize)shortDelayBar).EndInit();
			((ISupportInitialize)chanceDelaysBar).EndInit();
			ResumeLayout(false);
		}
	}
}
