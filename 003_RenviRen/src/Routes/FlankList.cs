/*
 * Flank-protection sets are kept per trigger track and built from XML. In that XML, each Trigger
 * element names a track, each child of it is one flank, and each grandchild gives a switch by
 * number, its state as inner text and a Wish flag. The string loader fills this object's
 * dictionary directly. The file loaders merge into an existing dictionary and skip flanks whose
 * hash is already present. The remaining methods read the dictionary back as display strings or
 * find a single flank by track, display string or hash.
 */
using System;
using System.Collections.Generic;
using RenviRen.Simulation;
using System.Xml;

namespace RenviRen.Routes
{
    public class FlankList
    {

	    /// <summary>
	    /// One list per trigger track; several flanks may hang off the same track.
	    /// </summary>
	    private Dictionary<Track, List<Flank>> flanks;
        /// <summary>
        /// Resolves track names and switch numbers read from the XML into live objects.
        /// </summary>
        private Sim simulation;
        public FlankList(Sim simulation)
        {
            this.simulation = simulation;
            this.flanks = new Dictionary<Track, List<Flank>>();
            
        }

        /// <summary>
        /// Flattens every flank of every track into its display string, in dictionary enumeration
        /// order.
        /// </summary>
        public string[] All
        {
            get
            {
                List<string> retVal = new List<string>();

                foreach (KeyValuePair<Track, List<Flank>> tmp in flanks)
                    foreach (Flank f in tmp.Value)
                        retVal.Add(f.ToString());

                return retVal.ToArray();
            }
        }

        /// <summary>
        /// Gives an empty array, not null, when the track is null or has no flanks.
        /// </summary>
        public string[] Filter(Track tk)
        {
            List<string> retVal = new List<string>();

            if (tk != null)
            {
                if (flanks.ContainsKey(tk))
                    foreach (Flank f in flanks[tk])
                        retVal.Add(f.ToString());
            }           

            return retVal.ToArray();
        }
        /// <summary>
        /// Parses an XML string, unlike the file overloads, and does no duplicate check, so each
        /// Trigger must name a track that has no entry yet, or Dictionary.Add throws.
        /// </summary>
        public void Load(string flankList)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, external entities and DTDs referenced by the XML are not
            // fetched.
            doc.XmlResolver = null;
            doc.LoadXml(flankList);
            XmlNodeList nodes = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode node in nodes)
            {
                Track tk = simulation.TrackByDescription(node.Attributes["Name"].Value);
                List<Flank> tmp = new List<Flank>();
                foreach (XmlNode n in node.ChildNodes)
                {
                    Flank f = new Flank();
                    f.Trigger = tk;
                    foreach (XmlNode sn in n.ChildNodes)
                    {
                        // The element text is converted to an int and cast to Switch.State, and
                        // the Wish attribute must parse as "True" or "False".
                        f.AddSwitch(simulation.SwitchByNumber(Convert.ToInt32(sn.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(sn.InnerText), Convert.ToBoolean(sn.Attributes["Wish"].Value));
                    }
                    tmp.Add(f);
                }
                flanks.Add(tk, tmp);
            }
        }

        /// <summary>
        /// Scans the track's existing flanks for a matching Hash and stops at the first hit, so a
        /// track with no entry never counts as a duplicate.
        /// </summary>
        private static bool Duplicate(Dictionary<Track, List<Flank>> flankData, Track tk, string hash)
        {
            bool bRetVal = false;
            if (flankData.ContainsKey(tk))
            {
                foreach (Flank f in flankData[tk])
                {
                    bRetVal = (f.Hash == hash);
                    if (bRetVal)
                        break;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns null rather than an empty list for an unknown track; callers get the stored list
        /// itself, so changes to it alter this object.
        /// </summary>
        public List<Flank> FlanksOfTrack(Track tk)
        {
            if (flanks.ContainsKey(tk) == false)
                return null;
            return flanks[tk];
        }

        /// <summary>
        /// Merges a file into the given dictionary and returns how many flanks were skipped as
        /// duplicates. For example, a Trigger with three flanks, one of whose hash attributes
        /// already exists for that track, adds two flanks and returns 1.
        /// </summary>
        public static int Load(string fileName, Dictionary<Track, List<Flank>> flankData, Sim simul)
        {
            int iRetVal = 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNodeList nodes = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode node in nodes)
            {
                Track tk = simul.TrackByDescription(node.Attributes["Name"].Value);
                List<Flank> tmp = null;
                // An existing list is extended in place. A new list is only added to the
                // dictionary after the whole Trigger has been read.
                if (flankData.ContainsKey(tk))
                    tmp = flankData[tk];
                else
                    tmp = new List<Flank>();
                foreach (XmlNode n in node.ChildNodes)
                {
                    if (!Duplicate(flankData, tk, n.Attributes["hash"].Value))
                    {
                        Flank f = new Flank();
                        f.Trigger = tk;
                        foreach (XmlNode sn in n.ChildNodes)
                        {
                            f.AddSwitch(simul.SwitchByNumber(Convert.ToInt32(sn.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(sn.InnerText), Convert.ToBoolean(sn.Attributes["Wish"].Value));
                        }
                        tmp.Add(f);
                    }
                    else
                        iRetVal++;
                }
                if (!flankData.ContainsKey(tk))
                    flankData.Add(tk, tmp);
            }

            return iRetVal;
        }

        /// <summary>
        /// Same merge as the static overload, but the target is this object's own dictionary.
        /// </summary>
        public int Load(string fileName, Sim simul)
        {
            int iRetVal = 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNodeList nodes = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode node in nodes)
            {
                Track tk = simul.TrackByDescription(node.Attributes["Name"].Value);
                List<Flank> tmp = null;
                if (flanks.ContainsKey(tk))
                    tmp = flanks[tk];
                else
                    tmp = new List<Flank>();
                foreach (XmlNode n in node.ChildNodes)
                {
                    if (!Duplicate(flanks, tk, n.Attributes["hash"].Value))
                    {
                        Flank f = new Flank();
                        f.Trigger = tk;
                        foreach (XmlNode sn in n.ChildNodes)
                        {
                            f.AddSwitch(simul.SwitchByNumber(Convert.ToInt32(sn.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(sn.InnerText), Convert.ToBoolean(sn.Attributes["Wish"].Value));
                        }
                        tmp.Add(f);
                    }
                    else
                        iRetVal++;
                }
                if (!flanks.ContainsKey(tk))
                    flanks.Add(tk, tmp);
            }

            return iRetVal;
        }

        private void FillDictionary(Dictionary<Track, Flank> dictionary)
        { 
        
        }

        /// <summary>
        /// Compares against each flank's ToString output and returns the first match, or null. The
        /// inner break ends only the track loop, so the outer check stops the search.
        /// </summary>
        public Flank WithString(string s)
        {
            Flank retVal = null;

            foreach (KeyValuePair<Track, List<Flank>> kp in flanks)
            {
                foreach (Flank f in kp.Value)
                {
                    if (s == f.ToString())
                    {
                        retVal = f;
                        break;
                    } 
                }
                if (retVal != null)
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// The first flank whose Hash equals the argument wins; gives null when none matches.
        /// </summary>
        public Flank WithHash(string hash)
        {
            Flank retVal = null;

            foreach (KeyValuePair<Track, List<Flank>> kp in flanks)
            {
                foreach (Flank f in kp.Value)
                {
                    if (hash == f.Hash)
                    {
                        retVal = f;
                        break;
                    }
                }	
                if (retVal != null)
                    break;
            }

            return retVal;
        }

    }
}
