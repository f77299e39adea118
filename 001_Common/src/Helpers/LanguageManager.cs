using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Common.Helpers
{
    /// <summary>A culture as a language list shows it.</summary>
    public class CultureInfoDisplayItem
    {
        public readonly CultureInfo CultureInfo;
        private readonly string displayName;

        public CultureInfoDisplayItem(string displayName, CultureInfo cultureInfo)
        {
            this.displayName = displayName;
            CultureInfo = cultureInfo;
        }

        public override string ToString()
        {
            return displayName;
        }
    }

    /// <summary>Lists the languages (neutral cultures) there are.</summary>
    public class LanguageCollector
    {
        public enum LanguageNameDisplay
        {
            DisplayName,
            EnglishName,
            NativeName
        }

        /// <summary>
        /// Every neutral culture, named as asked and sorted by that name.
        /// </summary>
        /// <param name="currentLanguage">The index of the current UI culture's language, or -1.</param>
        public CultureInfoDisplayItem[] GetLanguages(LanguageNameDisplay languageNameToDisplay, out int currentLanguage)
        {
            List<CultureInfoDisplayItem> items = new List<CultureInfoDisplayItem>();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture.Equals(CultureInfo.InvariantCulture))
                    continue;
                string name = languageNameToDisplay == LanguageNameDisplay.EnglishName ? culture.EnglishName
                    : languageNameToDisplay == LanguageNameDisplay.NativeName ? culture.NativeName : culture.DisplayName;
                items.Add(new CultureInfoDisplayItem(name, culture));
            }
            items.Sort((a, b) => string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture));
            CultureInfo current = Thread.CurrentThread.CurrentUICulture;
            currentLanguage = items.FindIndex(i => i.CultureInfo.Equals(current.IsNeutralCulture ? current : current.Parent));
            return items.ToArray();
        }
    }

    /// <summary>Switches the UI language: the thread's UI culture and the texts of open forms.</summary>
    public class LanguageManager
    {
        private static readonly LanguageManager instance = new LanguageManager();

        public static LanguageManager Instance
        {
            get { return instance; }
        }

        /// <summary>Sets the thread's UI culture; a null culture leaves it as it is.</summary>
        public void ChangeCurrentThreadUICulture(CultureInfo culture)
        {
            if (culture != null)
                Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// Applies the form's resources for the current UI culture again, to the form, its
        /// controls and its menu items.
        /// </summary>
        public void ChangeLanguage(Form form)
        {
            ComponentResourceManager resources = new ComponentResourceManager(form.GetType());
            form.SuspendLayout();
            resources.ApplyResources(form, "$this");
            ApplyResources(resources, form.Controls);
            form.ResumeLayout();
        }

        private void ApplyResources(ComponentResourceManager resources, Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                resources.ApplyResources(control, control.Name);
                ToolStrip strip = control as ToolStrip;
                if (strip != null)
                    ApplyResources(resources, strip.Items);
                ApplyResources(resources, control.Controls);
            }
        }

        private void ApplyResources(ComponentResourceManager resources, ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                resources.ApplyResources(item, item.Name);
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    ApplyResources(resources, dropDown.DropDownItems);
            }
        }
    }
}
