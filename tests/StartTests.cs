/*
 * Two start-up checks. A Main created where the current folder holds one .key file of plain text
 * must come up unregistered with a given error code. The settings dialog must open on the language
 * page, switch panels from its tree and undo an edited setting on Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Signals_Basic;
using Signals_Basic.Forms;
using Signals_Basic.Properties;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void KeyFileIsRefusedAndTheProgramRunsUnregistered()
        {
            // The temp folder becomes the current directory for Main's start-up. The old directory
            // is restored and the folder deleted even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "0f8fad5b-d9cb-469f-a165-70867728950e.key"), "not a licence");
            string before = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                Main main = Box.NewMain();
                Assert.False(main.keyValidated);
                // {0:X} formats the constant as uppercase hexadecimal, the form keyErrorCode is
                // compared in.
                Assert.Equal(string.Format("{0:X}", 465721950), main.keyErrorCode);
                main.Dispose();
            }
            finally
            {
                Environment.CurrentDirectory = before;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SettingsOpenOnTheLanguagePageShowEachPageAndCancelKeepsTheSavedValues()
        {
            Main main = Box.NewMain();
            EditSettings settings = new EditSettings(main, true);
            settings.Show();
            Assert.True(Box.Get<Panel>(settings, "languagePanel").Visible);
            Assert.False(Box.Get<Panel>(settings, "simulationPanel").Visible);
            TreeView tree = Box.Get<TreeView>(settings, "settingsTree");
            // Nodes[1] is a top-level node that shows the sound panel; Nodes[0].Nodes[2], a child
            // of the first node, shows the delays panel.
            tree.SelectedNode = tree.Nodes[1];
            Assert.True(Box.Get<Panel>(settings, "soundPanel").Visible);
            Assert.False(Box.Get<Panel>(settings, "languagePanel").Visible);
            tree.SelectedNode = tree.Nodes[0].Nodes[2];
            Assert.True(Box.Get<Panel>(settings, "delaysPanel").Visible);

            // Cancel leaves the settings as last saved.
            bool before = Settings.Default.ShowSettingsBeforeSim;
            Box.Get<CheckBox>(settings, "simulationShowSettingsCheckBox").Checked = !before;
            // The check box writes straight into Settings.Default, so Cancel has to put the saved
            // value back.
            Assert.Equal(!before, Settings.Default.ShowSettingsBeforeSim);
            Box.Call(settings, "cancelButton_Click", null, EventArgs.Empty);
            Assert.Equal(before, Settings.Default.ShowSettingsBeforeSim);
            settings.Dispose();
            main.Dispose();
        }
    }
}
