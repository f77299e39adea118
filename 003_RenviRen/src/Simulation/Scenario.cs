/*
 * Loads a scenario from an XML file into typed lists: spawning and existing consists, track
 * possessions, catenary earthings, occupancy lights and OOC switches. The constructor checks that
 * the file exists, loads it with external resolution switched off, and passes the document to
 * Parse. Parse reads the description and start date and time from the first Scenario element, then
 * hands each kind of element to its own parser. The start must be read first, because every parser
 * adds its time attributes to it as offsets. A parse error comes out of the constructor as an
 * exception, while a missing file shows an error dialog instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace RenviRen.Simulation
{
    public class Scenario
    {
        /// <summary>
        /// Defaults to false. Within this class it is assigned only in the missing-file branch.
        /// </summary>
        bool valid = false;

        /// <summary>
        /// Each list starts empty and one parser fills it in document order. If there are no
        /// elements of a kind, that list stays empty, and duplicate entries are kept as they are.
        /// </summary>
        List<ScenarioSpawnConsist> spawningConsists = new List<ScenarioSpawnConsist>();
        List<ScenarioExistingConsist> existingConsists = new List<ScenarioExistingConsist>();
        /// <summary>
        /// Track possessions and catenary earthings share the ScenarioEngineeringWork type and
        /// differ only in which of these two lists holds them.
        /// </summary>
        List<ScenarioEngineeringWork> trackPossessions = new List<ScenarioEngineeringWork>();
        List<ScenarioEngineeringWork> catenaryEarthing = new List<ScenarioEngineeringWork>();
        List<ScenarioOccupancyLight> occupationLights = new List<ScenarioOccupancyLight>();
        List<ScenarioSwitchOOC> oocSwitches = new List<ScenarioSwitchOOC>();

        public bool Valid
        {
            get
            {
                return valid;
            }
            set
            {
                valid = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes a caller makes are seen by every other
        /// reader. The same holds for the other list properties.
        /// </summary>
        public List<ScenarioSpawnConsist> SpawningConsists
        {
            get
            {
                return spawningConsists;
            }
        }

        public List<ScenarioExistingConsist> ExistingConsists
        {
            get
            {
                return existingConsists;
            }
        }

        public List<ScenarioEngineeringWork> TrackPossessions
        {
            get
            {
                return trackPossessions;
            }
        }

        public List<ScenarioEngineeringWork> CatenaryEarthing
        {
            get
            {
                return catenaryEarthing;
            }
        }

        public List<ScenarioOccupancyLight> OccupationLights
        {
            get
            {
                return occupationLights;
            }
        }

        public List<ScenarioSwitchOOC> OOCSwitches
        {
            get
            {
                return oocSwitches;
            }
        }

        DateTime startDateTime;
        /// <summary>
        /// Only Parse sets this. It stays DateTime.MinValue if the file was missing.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                return startDateTime;
            }
        }

        string description;
        /// <summary>
        /// Null until Parse reads the required description attribute.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Scenario(string scenarioPath)
        {
            // With XmlResolver set to null, the document does not fetch external resources such as
            // DTDs or external entities while loading.
            XmlDataDocument scenarioXML = new XmlDataDocument();
            scenarioXML.XmlResolver = null;
            FileInfo file = new FileInfo(scenarioPath);
            // This checks only that the file exists. If the file holds malformed XML, Load throws
            // out of the constructor.
            if (file.Exists)
            {
                scenarioXML.Load(scenarioPath);
                Parse(scenarioXML);
            }
            else
            {
                // A missing file is reported to the user rather than thrown. The constructor then
                // returns normally with empty lists and no start time.
                MessageBox.Show("Unable to load scenario.  The path \r\n\r\n" + scenarioPath + "\r\n\r\ndoes not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Valid = false;
            }
        }

        private void Parse(XmlDataDocument scenarioXML)
        {
            // Only the first Scenario element is used, found at any depth. If there is none, the
            // indexer yields null and the next line throws a NullReferenceException.
            XmlElement scenarioElement = (XmlElement)scenarioXML.GetElementsByTagName("Scenario")[0];
            if (scenarioElement.HasAttribute("description"))
            {
                description = scenarioElement.Attributes["description"].Value;
            }
            else
            {
                throw new Exception("Scenario does not have a description!");
            }

            if (scenarioElement.HasAttribute("startDate") && scenarioElement.HasAttribute("startTime"))
            {
                // Date and time are joined with a space and parsed together using the current
                // culture, so startTime "06:00" means six in the morning on startDate. Text that
                // cannot be parsed throws a FormatException that is not wrapped.
                startDateTime = DateTime.Parse(scenarioElement.Attributes["startDate"].Value + " " + scenarioElement.Attributes["startTime"].Value);
            }
            else
            {
                throw new Exception("Scenario does not have a valid startDate or startTime!");
            }

            // GetElementsByTagName searches the whole document, so these elements are found
            // anywhere, not only directly under Scenario.
            XmlNodeList SpawningConsists = scenarioXML.GetElementsByTagName("SpawningConsist");
            ParseSpawningConsists(SpawningConsists);

            XmlNodeList ExistingConsists = scenarioXML.GetElementsByTagName("ExistingConsist");
            ParseStandingConsists(ExistingConsists);

            XmlNodeList TrackPossessions = scenarioXML.GetElementsByTagName("TrackPossession");
            ParseTrackPossessions(TrackPossessions);

            XmlNodeList CatenaryEarthings = scenarioXML.GetElementsByTagName("CatenaryEarthing");
            ParseCatenaryEarthings(CatenaryEarthings);

            XmlNodeList OccupancyLights = scenarioXML.GetElementsByTagName("OccupancyLight");
            ParseOccupancyLight(OccupancyLights);

            XmlNodeList SwitchOOC = scenarioXML.GetElementsByTagName("SwitchOOC");
            ParseSwitchOOC(SwitchOOC);
        }

        /// <summary>
        /// Each attribute is read in its own try block. A missing attribute makes the indexer
        /// return null and .Value throw, and the catch rethrows with a message naming the field. An
        /// unparseable time lands in the same catch and is also reported as "missing". The first
        /// bad element stops the whole parse.
        /// </summary>
        private void ParseSwitchOOC(XmlNodeList switchOOCNodes)
        {
            foreach (XmlNode switchNode in switchOOCNodes)
            {
                ScenarioSwitchOOC occupationLight = new ScenarioSwitchOOC();
                try
                {
                    // The attribute is read as a time of day. Convert.ToDateTime puts a bare time
                    // onto today's date, so only its TimeOfDay is added to the
                    // start. This holds for every startTime and endTime conversion below.
                    occupationLight.startTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(switchNode.Attributes["startTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("OOC Switch is missing a startTime.", err);
                }
                try
                {
                    // Worked example: with a start of 06:00, startTime "00:15" and endTime "01:30"
                    // give 06:15 and 07:30. endTime is not compared with startTime, and an offset
                    // is always less than one day.
                    occupationLight.endTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(switchNode.Attributes["endTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("OOC Switch is missing an endTime.", err);
                }
                try
                {
                    occupationLight.switchName = switchNode.Attributes["switch"].Value;
                }
                catch (Exception err)
                {
                    throw new Exception("OOC Switch is missing a switch.", err);
                }
                // The item is added only after all three attributes have been read, so a half-read
                // element never reaches the list.
                oocSwitches.Add(occupationLight);
            }
        }

        /// <summary>
        /// Follows the same pattern as ParseSwitchOOC, but the third attribute names a track
        /// instead of a switch.
        /// </summary>
        private void ParseOccupancyLight(XmlNodeList occupancyLightNodes)
        {
            foreach (XmlNode occNode in occupancyLightNodes)
            {
                ScenarioOccupancyLight occupationLight = new ScenarioOccupancyLight();
                try
                {
                    occupationLight.startTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(occNode.Attributes["startTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Occupation Light is missing a startTime.", err);
                }
                try
                {
                    occupationLight.endTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(occNode.Attributes["endTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Occupation Light is missing an endTime.", err);
                }
                try
                {
                    occupationLight.track = occNode.Attributes["track"].Value;
                }
                catch (Exception err)
                {
                    throw new Exception("Occupation Light is missing a track.", err);
                }
                occupationLights.Add(occupationLight);
            }
        }

        /// <summary>
        /// Reads the same three attributes as ParseTrackPossessions into a ScenarioEngineeringWork.
        /// Only the error messages and the target list differ.
        /// </summary>
        private void ParseCatenaryEarthings(XmlNodeList catenaryEarthingNodes)
        {
            foreach (XmlNode possNode in catenaryEarthingNodes)
            {
                ScenarioEngineeringWork possession = new ScenarioEngineeringWork();
                try
                {
                    possession.startTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(possNode.Attributes["startTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Catenary Earthing is missing a startTime.", err);
                }
                try
                {
                    possession.endTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(possNode.Attributes["endTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Catenary Earthing is missing an endTime.", err);
                }
                try
                {
                    possession.track = possNode.Attributes["track"].Value;
                }
                catch (Exception err)
                {
                    throw new Exception("Catenary Earthing is missing a track.", err);
                }
                catenaryEarthing.Add(possession);
            }
        }

        private void ParseTrackPossessions(XmlNodeList trackPossessionNodes)
        {
            foreach (XmlNode possNode in trackPossessionNodes)
            {
                ScenarioEngineeringWork possession = new ScenarioEngineeringWork();
                try
                {
                    possession.startTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(possNode.Attributes["startTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Track possession is missing a startTime.", err);
                }
                try
                {
                    possession.endTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(possNode.Attributes["endTime"].Value).TimeOfDay.Ticks);
                }
                catch (Exception err)
                {
                    throw new Exception("Track possession is missing an endTime.", err);
                }
                try
                {
                    possession.track = possNode.Attributes["track"].Value;
                }
                catch (Exception err)
                {
                    throw new Exception("Track possession is missing a track.", err);
                }
                trackPossessions.Add(possession);
            }
        }

        /// <summary>
        /// These attributes are read without try blocks. A missing one throws a bare
        /// NullReferenceException, and a non-numeric physics, length or speed throws a
        /// FormatException that does not name the consist.
        /// </summary>
        private void ParseSpawningConsists(XmlNodeList consistNodes)
        {
            foreach (XmlNode ConsNode in consistNodes)
            {
                ScenarioSpawnConsist newConsist = new ScenarioSpawnConsist();
                newConsist.ID = ConsNode.Attributes["id"].Value;
                // physics, length and speed must be whole numbers; a value such as "12.5" makes
                // Convert.ToInt32 throw.
                newConsist.physics = Convert.ToInt32(ConsNode.Attributes["physics"].Value);
                newConsist.length = Convert.ToInt32(ConsNode.Attributes["length"].Value);
                newConsist.spawnTrack = ConsNode.Attributes["track"].Value;
                newConsist.speed = Convert.ToInt32(ConsNode.Attributes["speed"].Value);
                // spawnTime is an offset from the scenario start, so startTime "00:10" spawns the
                // consist ten minutes after it.
                newConsist.spawnTime = startDateTime + TimeSpan.FromTicks(Convert.ToDateTime(ConsNode.Attributes["startTime"].Value).TimeOfDay.Ticks);
                newConsist.type = ConsNode.Attributes["type"].Value;
                spawningConsists.Add(newConsist);
            }
        }

        private void ParseStandingConsists(XmlNodeList consistNodes)
        {
            foreach (XmlNode ConsNode in consistNodes)
            {
                ScenarioExistingConsist newConsist = new ScenarioExistingConsist();
                newConsist.ID = ConsNode.Attributes["id"].Value;
                newConsist.physics = Convert.ToInt32(ConsNode.Attributes["physics"].Value);
                newConsist.length = Convert.ToInt32(ConsNode.Attributes["length"].Value);
                newConsist.track = ConsNode.Attributes["track"].Value;
                // distance may be fractional and is parsed with the current culture's decimal
                // separator.
                newConsist.distance = Convert.ToDouble(ConsNode.Attributes["distance"].Value);
                // Direction is matched case-insensitively, so "r" and "R" both mean Right. Any
                // other value, including an empty one, stops the parse.
                if (ConsNode.Attributes["direction"].Value.ToUpper() == "R")
                {
                    newConsist.direction = Vehicles.Direction.Right;
                }
                else if (ConsNode.Attributes["direction"].Value.ToUpper() == "L")
                {
                    newConsist.direction = Vehicles.Direction.Left;
                }
                else
                {
                    throw new Exception("Scenario consists have direction=\"R\" or direction=\"L\".");
                }
                newConsist.type = ConsNode.Attributes["type"].Value;
                existingConsists.Add(newConsist);
            }
        }
    }
}
