using System.Drawing;
using System.Windows.Forms;

namespace MajorFeedback
{
    /// <summary>How serious the news in a feedback window is; it sets the window's colour.</summary>
    public enum FeedbackType
    {
        Acceptable,
        Warning,
        Severe,
        Critical
    }

    /// <summary>A dialog that tells the player how the game went, with one button to close it.</summary>
    public class FeedbackWindow : Form
    {
        public FeedbackWindow(string title, string buttonText, string message, FeedbackType type)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 170);
            BackColor = type == FeedbackType.Acceptable ? Color.FromArgb(210, 236, 210)
                : type == FeedbackType.Warning ? Color.FromArgb(250, 236, 190) : Color.FromArgb(244, 200, 200);

            Label text = new Label();
            text.Text = message;
            text.Font = new Font(Font.FontFamily, 10F, type >= FeedbackType.Severe ? FontStyle.Bold : FontStyle.Regular);
            text.TextAlign = ContentAlignment.MiddleCenter;
            text.SetBounds(12, 12, 336, 106);

            Button close = new Button();
            close.Text = buttonText;
            close.DialogResult = DialogResult.OK;
            close.BackColor = SystemColors.Control;
            close.SetBounds(130, 128, 100, 28);

            Controls.Add(text);
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}
