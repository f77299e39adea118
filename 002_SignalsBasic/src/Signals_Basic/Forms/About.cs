/*
 * Builds a fixed-size dialog in code from the running assembly's version info and the registration
 * state that the Main form holds.
 */
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>Shows the product's name and version, and whom it is registered to.</summary>
    public class About : Form
    {
        public About(Main parent)
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Text = "About " + fvi.ProductName;
            Main.RegistrationData reg = parent.regData;
            // Shows e.g. "Registered to name (email)" once the key is validated. Otherwise it
            // shows "Unregistered", followed by the key error code in brackets only when that code
            // is not empty.
            string registration = parent.keyValidated
                ? "Registered to " + reg.name + " (" + reg.email + ")"
                : "Unregistered" + (parent.keyErrorCode.Length > 0 ? " (key error " + parent.keyErrorCode + ")" : "");

            Label info = new Label();
            info.Text = fvi.ProductName + "\r\nVersion " + fvi.ProductVersion + "\r\n" + fvi.LegalCopyright + "\r\n\r\n" + registration;
            info.SetBounds(12, 12, 316, 96);

            Button ok = new Button();
            ok.Text = parent.Loc.Get(17, "OK");
            // With DialogResult set, clicking the button or pressing Enter (it is the
            // AcceptButton) closes the dialog when it is shown modally.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(124, 116, 92, 28);

            Controls.Add(info);
            Controls.Add(ok);
            AcceptButton = ok;
            ClientSize = new Size(340, 156);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
