/*
 * Switches the interface language through the settings dialog and checks that the stored setting,
 * the localization strings, the menu texts and a new simulation's texts follow it.
 * Settings.Default is shared by every test, so the finally block puts English and the thread's UI
 * culture back.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Signals_Basic;
using Signals_Basic.Forms;
using Signals_Basic.Properties;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        /// <summary>Picks a language in the settings dialog and presses OK.</summary>
        static void Choose(Main main, int language)
        {
            // Index 2 gives de and index 0 en, as asserted below; index 1 gives the Dutch texts
            // checked after it.
            EditSettings settings = new EditSettings(main, true);
            Box.Get<ComboBox>(settings, "languageCombo").SelectedIndex = language;
            // The OK handler is invoked by reflection with a null sender; it is what stores the
            // choice and applies it to main.
            Box.Call(settings, "button1_Click", null, EventArgs.Empty);
            settings.Dispose();
        }

        [Fact]
        public void ChoosingALanguageTurnsMenusTextsAndPhoneIntoIt()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            Main main = Box.NewMain();
            ToolStripMenuItem simulation = Box.Get<ToolStripMenuItem>(main, "simulationToolStripMenuItem");
            try
            {
                Choose(main, 2);
                Assert.Equal("de", Settings.Default.Language);
                Assert.Equal("de", main.localization.Language);
                Assert.Equal("Beenden?", main.localization.Get(2000, "Quit?"));
                Choose(main, 1);
                Assert.Equal("Simulatie", simulation.Text.Replace("&", ""));
                Assert.Equal("Pauze", Box.Get<ToolStripMenuItem>(main, "pauseToolStripMenuItem").Text.Replace("&", ""));
                Assert.Equal("Over Signals Basic", Box.Get<ToolStripMenuItem>(main, "aboutToolStripMenuItem").Text.Replace("&", ""));
                // A simulation is started to check its own localization, then unloaded and the sim
                // field cleared, so the last Choose acts on a window with no simulation.
                main.InitNew();
                Assert.StartsWith("Post", Box.SimOf(main).Loc.Get(0, "Dispatcher"));
                Box.SimOf(main).Unload();
                Box.Set(main, "sim", null);
                Choose(main, 0);
                Assert.Equal("en", main.localization.Language);
                Assert.Equal("Pause", Box.Get<ToolStripMenuItem>(main, "pauseToolStripMenuItem").Text.Replace("&", ""));
            }
            finally
            {
                Settings.Default.Language = "en";
                Thread.CurrentThread.CurrentUICulture = before;
                main.Dispose();
            }
        }
    }
}
