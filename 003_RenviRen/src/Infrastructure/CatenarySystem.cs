/*
 * Builds the catenary connectors for a simulation from two resource managers: one supplies a
 * switch bitmap for each status, the other an XML string describing serial and parallel
 * connectors. The constructor loads the bitmaps and then parses the XML into connectors,
 * registering each one in its list and with its catenary groups. If neither step failed, it clears
 * visited marks and lets each serial connector set up feeders. Any exception in either loading
 * step marks the system invalid and empties the list, so an invalid system reports zero
 * connectors.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.Resources;

using System.Drawing;

using RenviRen.Simulation;


namespace RenviRen.Infrastructure
{
    using System.Xml;

    public class CatenarySystem
    {
        private List<CatenaryConnector> connectors;

        /// <summary>
        /// One bitmap per connector status; the indexer throws KeyNotFoundException for a status
        /// that was not loaded.
        /// </summary>
        private Dictionary<CatenaryConnector.Status, Bitmap> bitmaps;

        private Sim simulation;

        private bool valid = true;
        /// <summary>
        /// -1 means not yet read; the size properties fill these on first use from the Closed
        /// bitmap, and that size is reported for every status.
        /// </summary>
        private int connectorWidth = -1;
        private int connectorHeight = -1;

        public Bitmap this[CatenaryConnector.Status index]
        {
            get { return bitmaps[index]; }
        }

        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }

        public int Count
        {
            get { return connectors.Count; }
        }

        public CatenaryConnector this[int index]
        {
            get
            {
                return connectors[index];
            }
        }

        public int ConnectorWidth
        {
            get
            {
                if (this.connectorWidth == -1)
                {
                    this.connectorWidth = bitmaps[CatenaryConnector.Status.Closed].Width;
                }
                return this.connectorWidth;
            }
        }

        public int ConnectorHeight
        {
            get
            {
                if (this.connectorHeight == -1)
                {
                    this.connectorHeight = bitmaps[CatenaryConnector.Status.Closed].Height;
                }
                return this.connectorHeight;
            }
        }

        public CatenarySystem(Sim simulation, ResourceManager rmSystem, ResourceManager rmPanel)
        {
            this.simulation = simulation;
            this.connectors = new List<CatenaryConnector>();
            this.bitmaps = new Dictionary<CatenaryConnector.Status, Bitmap>();

            // Firstly Load In Connector Bitmaps

            try
            {
                // Closed shows the red image, Open the green one and Tripped the orange one.
                bitmaps.Add(CatenaryConnector.Status.Closed, (Bitmap)rmSystem.GetObject("catenaryswitch_red"));
                bitmaps.Add(CatenaryConnector.Status.Open, (Bitmap)rmSystem.GetObject("catenaryswitch_green"));
                bitmaps.Add(CatenaryConnector.Status.Tripped, (Bitmap)rmSystem.GetObject("catenaryswitch_orange"));
            }
            catch (Exception)
            {
                Valid = false;
            }
            try
            {
                this.CreateConnectors(rmPanel.GetString("catenaryConnectors"));
            }
            catch (Exception)
            {
                Valid = false;
            }

            // A failure in either step discards any connectors already parsed, so Count becomes 0.
            if (!Valid)
            {
                connectors.Clear();
            }

            /// Set Feeder Status

            if (Valid)
            {
                // Called once before the loop, so all PowerOnSetFeeders calls start from the same
                // cleared state.
                CatenaryNetwork.ClearVisitedGroups(simulation);

                for (int s = 0; s < connectors.Count; s++)
                {
                    // Only serial connectors start the feeder setup; parallel ones are skipped
                    // here.
                    if (connectors[s] is CatenarySerial)
                    {
                        CatenaryNetwork.PowerOnSetFeeders(connectors[s] as CatenarySerial);
                    }
                }
            }


        }


        private void CreateConnectors(string data)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            // A null resolver stops the parser from fetching any external resource the XML refers
            // to.
            xmldoc.XmlResolver = null;

            xmldoc.LoadXml(data);

            XmlNodeList nodes = xmldoc.GetElementsByTagName("Serial");

            string nodeName, nodeDescription, nodeFeeder, nodeCatenaryGroup, status;

            CatenaryGroup cg;
            CatenaryConnector.Status con;
            CatenarySerial csr;

            foreach (XmlNode node in nodes)
            {
                // A missing attribute gives null here and a NullReferenceException on Value, which
                // the constructor catches and turns into Valid = false.
                nodeName = node.Attributes["name"].Value;
                nodeDescription = node.Attributes["description"].Value;
                nodeFeeder = node.Attributes["feeder"].Value;
                nodeCatenaryGroup = node.Attributes["catenaryGroup"].Value;
                status = node.Attributes["default"].Value;

                // Find returns null when no group has this ID, and AddConnector below then throws,
                // which also ends in an invalid system.
                cg = this.simulation.catenaryGroups.Find(delegate(CatenaryGroup group) { return group.ID == nodeCatenaryGroup; });

                con = CatenaryConnector.Status.Open;

                // The default is matched case-insensitively: "closed" or "CLOSED" gives Closed,
                // while any other text, including "Tripped", gives Open.
                if (status.ToUpper() == "CLOSED")
                {
                    con = CatenaryConnector.Status.Closed;
                }

                csr = new CatenarySerial(nodeName, nodeDescription, nodeFeeder, cg, con, this.simulation);

                cg.AddConnector(csr);

                this.connectors.Add(csr);

                
            }

            // Parallel elements are read after all Serial ones, so serial connectors come first in
            // the list whatever the XML order.
            nodes = xmldoc.GetElementsByTagName("Parallel");

            string cgp1, cgp2, db;

            CatenaryGroup cg1, cg2;
            CatenaryConnector.Status con2;
            CatenaryParallel cp;

            foreach (XmlNode node in nodes)
            {
                nodeName = node.Attributes["name"].Value;
                nodeDescription = node.Attributes["description"].Value;
                cgp1 = node.Attributes["catenaryGroupA"].Value;
                cgp2 = node.Attributes["catenaryGroupB"].Value;
                db = node.Attributes["default"].Value;

                // catenaryGroupA becomes the source and catenaryGroupB the destination of the
                // parallel connector.
                cg1 = this.simulation.catenaryGroups.Find(delegate(CatenaryGroup cg3) { return cg3.ID == cgp1; });
                cg2 = this.simulation.catenaryGroups.Find(delegate(CatenaryGroup cg4) { return cg4.ID == cgp2; });

                con2 = CatenaryConnector.Status.Open;

                if (db.ToUpper() == "CLOSED")
                {
                    con2 = CatenaryConnector.Status.Closed;
                }

                cp = new CatenaryParallel(nodeName, nodeDescription, cg1, cg2, con2, this.simulation);

                cg1.AddConnector(cp);
                // The same connector object is added to both groups.
                cg2.AddConnector(cp);

                this.connectors.Add(cp);
            }
        }
    }
}
