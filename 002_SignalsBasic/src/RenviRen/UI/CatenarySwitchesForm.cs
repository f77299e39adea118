using System;
using System.Windows.Forms;
// Additional usings
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenviRen.Simulation;
using RenviRen.Infrastructure;

namespace RenviRen.UI
{
    /// <summary>
    /// GUI for monitoring and toggling of catenary connectors
    /// </summary>
    public partial class CatenarySwitchesForm : Form
    {

        /// <summary>
        /// Font for labels
        /// </summary>
        private Font labelFont;

        /// <summary>
        /// Coordinates of area for displaying labels
        /// </summary>
        private Rectangle labelArea = new Rectangle(5, 97, 80, 13);

        /// <summary>
        /// Associated simulation object
        /// </summary>
        private Sim simulation;

        /// <summary>
        /// Catenary system of the simulation
        /// </summary>
        private CatenarySystem system;

        /// <summary>
        /// Create new switches form
        /// </summary>
        /// <param name="simulation">Associated with simulation object</param>
        public CatenarySwitchesForm(Sim simulation)
        {
            // Builder generated
            InitializeComponent();

            // Take association to simulation
            this.simulation = simulation;
            system = simulation.catenarySystem;

            // Prepare label font
            labelFont = new Font(FontFamily.GenericSansSerif, 8f);

            // With no connectors, no pictures are built and the notice replaces the panel.
            if (system.Count > 0)
            {
                // Build the switches
                for (int i = 0; i < system.Count; i++)
                    CreateUICatenarySwitch(system[i]);
            }
            else
            {
                // This must stay after InitializeComponent and after simulation is assigned,
                // because the setter disposes catenaryPanel and reads simulation.Loc for the
                // message.
                Unsupported = true;
                return;
            }

        }
        
        /// <summary>
        /// Create UI control for single catenary connector
        /// </summary>
        /// <param name="catenaryConnector"></param>
        private void CreateUICatenarySwitch(CatenaryConnector catenaryConnector)
        {
            // Construct control
            PictureBox control = new PictureBox();
            control.Click += new EventHandler(control_Click);
            control.Width = system.ConnectorWidth;
            control.Height = system.ConnectorHeight;
            // Each picture gets its own Bitmap copy of the system image, so the label is drawn on
            // the copy and never on the image the system hands out. Only Serial and Parallel
            // connectors are handled; anything else falls to the parallel branch.
            if (catenaryConnector is CatenarySerial)
            {
                // Serial connector
                CatenarySerial serialCatenary = catenaryConnector as CatenarySerial;
                // Connect to state change event
                serialCatenary.onStatusChange += new OnStateChange(connector_Change);
                // Set image on control
                control.Image = new Bitmap(system[serialCatenary.State]);
                // Draw label on control image
                DrawLabel(control.Image, catenaryConnector.Description);
                // Set control to serial object
                control.Tag = serialCatenary;
            }
            else
            {
                // Parallel connector
                CatenaryParallel parallelCatenary = catenaryConnector as CatenaryParallel;
                // Connect to state change event
                parallelCatenary.onStatusChange += new OnStateChange(connector_Change);
                // Set image on control
                control.Image = new Bitmap(system[parallelCatenary.State]);
                // Draw label on control image
                DrawLabel(control.Image, catenaryConnector.Description);
                // Set control to parallel
                control.Tag = parallelCatenary;
            }
            // Add control to controls
            catenaryPanel.Controls.Add(control);
        }

        /// <summary>
        /// Draw label text on image of connector
        /// </summary>
        /// <param name="image">Image of connector</param>
        /// <param name="name">Label text</param>
        private void DrawLabel(Image image, string name)
        {
            Graphics g = Graphics.FromImage(image);
            // labelArea is in pixels, so measuring and drawing use pixels too. For example, a
            // string 60 px wide in the 80 px area starts at x = 10 + 5 = 15.
            g.PageUnit = GraphicsUnit.Pixel;
            // Check the size of drawing
            SizeF size = g.MeasureString(name, labelFont);
            // Smoothing
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Draw the text
            g.DrawString(
                name,
                labelFont,
                Brushes.Black,
                new PointF(Math.Abs(size.Width - labelArea.Width) / 2 + labelArea.Left,
                    Math.Abs(size.Height - labelArea.Height) / 2 + labelArea.Top));
            // Free resource
            g.Dispose();
        }
        
        /// <summary>
        /// Update control on catenary connector state changed
        /// </summary>
        /// <param name="connector">Changed connector</param>
        private void connector_Change(CatenaryConnector connector, CatenaryConnector.Status status)
        {
            foreach (Control control in catenaryPanel.Controls)
            {
                // Connectors are matched by reference. The loop does not stop at the first match,
                // so every picture tagged with this connector gets the new image, and the image is
                // built from the status argument.
                if (control.Tag as CatenaryConnector == connector)
                {
                    // The changed connector item found
                    try
                    {
                        // Free resources
                        (control as PictureBox).Image.Dispose();
                    }
                    catch { }
                    // Set new image based on new state
                    (control as PictureBox).Image = new Bitmap(system[status]);
                    // Add label on new image
                    DrawLabel((control as PictureBox).Image, connector.Description);
                }
            }
        }

        /// <summary>
        /// Event handler for toggling catenary connector status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void control_Click(object sender, EventArgs e)
        {
            // Check if clicked control was in parallel mode
            if ((sender as PictureBox).Tag is CatenaryParallel)
            {
                // Toggle the object state
                CatenaryParallel parallelConnector = (sender as PictureBox).Tag as CatenaryParallel;
                // The picture is not redrawn here; it changes only when the connector raises
                // onStatusChange and connector_Change runs.
                parallelConnector.Move();
            }
            // Check if clicked control was in serial mode
            if ((sender as PictureBox).Tag is CatenarySerial)
            {
                // Toggle the object state
                CatenarySerial serialConnectior = (sender as PictureBox).Tag as CatenarySerial;
                serialConnectior.Move();
            }
        }

        private void CatenarySwitchesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide, so the same form instance can be
            // shown again. Closes for other reasons, such as application exit, still go through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        // For unsupported display

        /// <summary>
        /// Label shown when no catenary info is available
        /// </summary>
        private Label UnsupportedLabel;

        /// <summary>
        /// Flag indicating that there was no catenary info in sims
        /// </summary>
        private bool unsupported;

        public bool Unsupported
        {
            get { return unsupported; }
            set
            {
                unsupported = value;
                // Setting the flag to false only stores it; the panel is not rebuilt.
                if (unsupported)
                {
                    // Jettison catenary control panel
                    catenaryPanel.Dispose();
                    // Show unsupported label
                    UnsupportedLabel = new Label();
                    // Setting Parent adds the label to the form's controls, so it is shown and
                    // disposed with the form.
                    UnsupportedLabel.Parent = this;
                    UnsupportedLabel.AutoSize = true;
                    UnsupportedLabel.ForeColor = Color.Gray;
                    UnsupportedLabel.Text = simulation.Loc.Get(2002u,
                        "Catenary Connectors Unavailable In This Simulation");
                    DrawUnsupportedMessage();
                }
            }
        }

        private void CatenarySwitchesForm_Resize(object sender, EventArgs e)
        {
            // Keeps the notice centred after resizing. This does nothing while no notice exists.
            DrawUnsupportedMessage();
        }

        /// <summary>
        /// Show unsupported label
        /// </summary>
        private void DrawUnsupportedMessage()
        {
            if (UnsupportedLabel != null)
            {
                // Centres the label on the form's outer size, borders included. For example, a
                // form 300 wide and a label 120 wide gives Left = 90.
                UnsupportedLabel.Left = (this.Width - UnsupportedLabel.Width) / 2;
                UnsupportedLabel.Top = (this.Height - UnsupportedLabel.Height) / 2;
            }
        }
    }
}
