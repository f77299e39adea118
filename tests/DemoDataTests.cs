/*
 * Checks the demo's data files under the repository root: the timetable database is queried
 * through DBXFer with each row's fields checked for ranges and links between tables, and the XML
 * sprite and sound trees are matched against the entries of NX_Arnhem.resx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Common.Parsing;
using Xunit;

namespace Tests
{
    public class DemoDataTests
    {
        static readonly string Program = Path.Combine(Repo.Root, "002_SignalsBasic", "src", "Signals_Basic");

        /// <summary>
        /// The built-in timetable (made from its SQL text at build) read through the Jet stand-in
        /// with the getters ConsistList and Schedule use.
        /// </summary>
        [Fact]
        public void TimetableReadsThroughTheJetStandIn()
        {
            string db = Path.Combine(Program, "Resources", "demotimetable_almost_final.db");
            using (DBXFer data = new DBXFer("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + db + ";"))
            {
                // Maps each train type ID to whether it needs catenary; the two Contains asserts
                // need at least one type of each, and every Wednesday train's physics model must
                // be a key here.
                var electric = new Dictionary<int, bool>();
                var types = data.Command("SELECT * FROM TrainTypes");
                while (types.Read())
                {
                    Assert.InRange(types.GetDouble(types.GetOrdinal("TrainTypeMaxDeceleration")), 0, 1.5);
                    Assert.InRange(types.GetInt32(types.GetOrdinal("TrainTimeReleaseBrakes")), 10, 300);
                    Assert.True(types.GetBoolean(types.GetOrdinal("TrainIsPassengerTrain")));
                    electric.Add(types.GetInt32(types.GetOrdinal("ID")), types.GetBoolean(types.GetOrdinal("TrainTypeNeedsCatenary")));
                }
                Assert.Contains(true, electric.Values);
                Assert.Contains(false, electric.Values);

                var entries = new HashSet<string>();
                var trains = data.Command("SELECT * FROM TimeTable WHERE Wednesday = TRUE ORDER BY EntryPoint_time");
                while (trains.Read())
                {
                    Assert.InRange(trains.GetInt16(trains.GetOrdinal("Speed")), 30, 140);
                    Assert.True(electric.ContainsKey(trains.GetInt32(trains.GetOrdinal("TrainPhysicsModelID"))));
                    // Convert.ToBoolean takes whatever type GetValue returns for the column, a
                    // boolean or a number.
                    Assert.False(Convert.ToBoolean(trains.GetValue(trains.GetOrdinal("IsFACTrain"))));
                    Assert.StartsWith("Lodelo,", trains.GetString(trains.GetOrdinal("TimeTableStops")));
                    TimeSpan time = trains.GetDateTime(trains.GetOrdinal("EntryPoint_time")).TimeOfDay;
                    // Only trains entering strictly after 12:00:16 and before 12:15:00 count; the
                    // set drops repeated entry points, and the sorted result must be exactly the
                    // two spawns named.
                    if (time > new TimeSpan(12, 0, 16) && time < new TimeSpan(12, 15, 0))
                        entries.Add(trains.GetString(trains.GetOrdinal("EntryPoint")));
                }
                Assert.Equal(new[] { "SPAWN_HAVERDAM_0", "SPAWN_OOSTVEEN_0" }, new SortedSet<string>(entries));
            }
        }

        /// <summary>
        /// Every name a sprite or sound tree gives is a resource of NX_Arnhem.resx of the kind its
        /// reader asks for (sounds are streams, the rest bitmaps); the danger-label offsets are
        /// numbers.
        /// </summary>
        [Fact]
        public void EveryTreeLeafIsASystemResourceOfItsKind()
        {
            var resx = new XmlDocument();
            resx.Load(Path.Combine(Program, "NX_Arnhem.resx"));
            var kinds = new Dictionary<string, string>();
            foreach (XmlElement data in resx.GetElementsByTagName("data"))
                kinds.Add(data.GetAttribute("name"), data.InnerText.Split(';')[1].Split(',')[0]);
            foreach (string tree in Directory.GetFiles(Path.Combine(Program, "Resources", "System"), "*.xml"))
            {
                string kind = Path.GetFileName(tree) == "sounds.xml" ? "System.IO.MemoryStream" : "System.Drawing.Bitmap";
                var doc = new XmlDocument();
                doc.Load(tree);
                foreach (XmlElement node in doc.DocumentElement.GetElementsByTagName("*"))
                {
                    // A leaf's name is its value attribute, else its text when the first child is
                    // text; elements with neither are skipped.
                    string name = node.HasAttribute("value") ? node.GetAttribute("value") : node.FirstChild is XmlText ? node.InnerText : null;
                    int offset;
                    // Integers are danger-label offsets, not resources; kinds[name] throws for any
                    // name the resx lacks, which fails the test as well.
                    if (name != null && !int.TryParse(name, out offset))
                        Assert.Equal(kind, kinds[name]);
                }
            }
        }
    }
}
