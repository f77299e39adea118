/*
 * Checks the phrase book XML against the conversation code. One test scrapes the tokens
 * CommConversation.cs passes to FloatBit, RequestButton or RequestMacroButton, then requires every
 * languageset to translate each of them. The other floats one English phrase and checks that its
 * macros were substituted. Load runs the private LoadBits on an empty bitTranslations dictionary
 * for one language.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using RenviRen.Comm;
using Xunit;

namespace Tests
{
    public class PhraseBookTests
    {
        /// <summary>
        /// The book and CommConversation.cs are both read from source folders under Repo.Root, so
        /// the tests depend on the repository layout beside the build output.
        /// </summary>
        static readonly string Book = Path.Combine(Repo.Root, "002_SignalsBasic", "src", "Signals_Basic", "Resources", "communication.xml");
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A CommSystem without its Sim, holding the phrases LoadBits takes from the book.</summary>
        static CommSystem Load(string language)
        {
            var comm = (CommSystem)FormatterServices.GetUninitializedObject(typeof(CommSystem));
            typeof(CommSystem).GetField("bitTranslations", Any).SetValue(comm, new Dictionary<string, string>());
            var doc = new XmlDataDocument();
            doc.Load(Book);
            typeof(CommSystem).GetMethod("LoadBits", Any).Invoke(comm, new object[] { language, doc });
            return comm;
        }

        [Fact]
        public void EveryLanguageHasEveryTokenTheConversationsUse()
        {
            string code = File.ReadAllText(Path.Combine(Repo.Root, "003_RenviRen", "src", "Comm", "CommConversation.cs"));
            // Only a quoted word literal directly after the call is captured, and for FloatBit
            // only when the first argument is exactly thisName. Tokens passed any other way are
            // not collected.
            var tokens = Regex.Matches(code, @"(?:FloatBit\(thisName, |RequestButton\(|RequestMacroButton\()""(\w+)""");
            var names = new HashSet<string>();
            foreach (Match m in tokens)
                names.Add(m.Groups[1].Value);
            // Pinning the count makes a changed call pattern or a new token fail here, instead of
            // silently shrinking the set checked below.
            Assert.Equal(101, names.Count);
            var doc = new XmlDocument();
            doc.Load(Book);
            foreach (XmlNode set in doc.GetElementsByTagName("languageset"))
            {
                CommSystem comm = Load(set.Attributes["id"].Value);
                MethodInfo translate = typeof(CommSystem).GetMethod("Translate", Any);
                foreach (string name in names)
                    Assert.DoesNotContain("*** Token", (string)translate.Invoke(comm, new object[] { name }));
            }
        }

        [Fact]
        public void FloatedBitHasItsMacrosFilledIn()
        {
            CommSystem comm = Load("en");
            // The conversation skips its constructor, so only macros is set.
            var call = (CommConversation)FormatterServices.GetUninitializedObject(typeof(CommConversation));
            call.macros = new Dictionary<string, string> { { "THISBOX", "Lodelo" }, { "TRAIN", "IC 2135" }, { "SIGNAL", "12" }, { "WAITINGTIME", "4" } };
            string said = null;
            comm.conversationBitFloated += (channel, sender, text) => said = text;
            comm.FloatBit("IC 2135", "WaitingAtSignalXTime", call);
            Assert.Contains("IC 2135", said);
            Assert.Contains("12", said);
            Assert.Contains("4 minutes", said);
            // No macro name may remain in the text; for example, TRAIN must have become IC 2135.
            Assert.DoesNotMatch("TRAIN|SIGNAL|WAITINGTIME", said);
        }
    }
}
