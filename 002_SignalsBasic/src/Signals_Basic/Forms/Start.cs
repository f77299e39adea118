using System;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    public delegate void CreateNewSim();

    /// <summary>
    /// The dialog shown when no simulation runs: start a new simulation or load a saved one.
    /// </summary>
    public partial class Start : Form
    {
        public event CreateNewSim createNewSim;
        private Main parent;

        public Start(Main parent)
        {
            InitializeComponent();
            this.parent = parent;
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            Hide();
            if (createNewSim != null)
                createNewSim();
            Close();
        }

        private void loadButton_Click(object sender, EventArgs e)
        {
            Hide();
            parent.LoadExisting();
            Close();
        }
    }
}
