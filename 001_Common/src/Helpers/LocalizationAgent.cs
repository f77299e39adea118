using System.Collections.Generic;
using System.Xml;

namespace Common.Helpers
{
    /// <summary>
    /// Looks texts up by number in a language table for one language. The table is XML:
    /// <c>&lt;Localization&gt;&lt;languageset id="en"&gt;&lt;text id="0"&gt;…&lt;/text&gt;…</c>,
    /// one languageset per language, keyed by its IETF tag.
    /// </summary>
    public class LocalizationAgent
    {
        private string language;
        private Dictionary<uint, string> texts = new Dictionary<uint, string>();

        public LocalizationAgent(string languageResource, string language)
        {
            this.language = language;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(languageResource);
            foreach (XmlElement set in doc.GetElementsByTagName("languageset"))
            {
                if (set.GetAttribute("id") != language)
                    continue;
                foreach (XmlNode node in set.ChildNodes)
                {
                    XmlElement text = node as XmlElement;
                    if (text != null)
                        texts[uint.Parse(text.GetAttribute("id"))] = text.InnerText;
                }
            }
        }

        /// <summary>The IETF tag of the language the texts are in.</summary>
        public string Language
        {
            get { return language; }
        }

        /// <returns>The text with this number, or an empty string where the table has none.</returns>
        public string Get(uint id)
        {
            return Get(id, "");
        }

        /// <returns>The text with this number, or <paramref name="fallback"/> where the table has none.</returns>
        public string Get(uint id, string fallback)
        {
            string text;
            return texts.TryGetValue(id, out text) ? text : fallback;
        }
    }
}
