using System;
using System.Windows.Forms;

namespace Signals_Basic
{
    static class Program
    {
        /// <summary>
        /// Starts the program: the main window, which opens the settings on a first start and
        /// then the Start dialog (or, with -f, a new simulation at once).
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main());
        }
    }
}
