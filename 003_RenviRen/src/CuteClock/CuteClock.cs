/*
 * Two WinForms clocks that add themselves to the given panel as they are built: an analogue face
 * drawn entirely in OnPaint from the stored time, and a label whose text is rebuilt from a
 * DateTime. Setting Time or Text on the analogue clock invalidates it, so the face is repainted
 * with the new values; the digital clock changes only when Update is called.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CuteClock
{
    /// <summary>
    /// An analogue clock face with hour, minute and second hands; its Text, when set, is written
    /// across the lower half of the face.
    /// </summary>
    public class CuteClock : Control
    {
        private DateTime time;
        private Color face;

        public CuteClock(Panel parent, DateTime time, Color faceColor)
        {
            this.time = time;
            face = faceColor;
            // Painting everything in WM_PAINT through a double buffer stops flicker, and
            // ResizeRedraw repaints the whole face on resize, since every length below scales with
            // the size.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Size = new Size(96, 96);
            parent.Controls.Add(this);
        }

        public DateTime Time
        {
            get { return time; }
            set
            {
                time = value;
                Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The face fits the smaller side with a one-pixel margin: a 96×96 control gives size
            // 94 and centre (48, 48).
            float size = Math.Min(Width, Height) - 2;
            PointF centre = new PointF(size / 2 + 1, size / 2 + 1);
            using (Brush b = new SolidBrush(face))
                g.FillEllipse(b, 1, 1, size, size);
            g.DrawEllipse(Pens.Black, 1, 1, size, size);
            // Twelve marks, 30 degrees apart, run from 42% to 48% of the diameter out from the
            // centre, just inside the rim at 50%.
            for (int i = 0; i < 12; i++)
                g.DrawLine(Pens.Black, Point(centre, i * 30, size * 0.42f), Point(centre, i * 30, size * 0.48f));
            if (Text.Length > 0)
            {
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center })
                    g.DrawString(Text, Font, Brushes.DarkRed, new RectangleF(0, size * 0.62f, size + 2, Font.Height), sf);
            }
            // Fractional minutes let the hands sweep: at 3:30:30 minutes is 30.5, the minute hand
            // sits at 183 degrees and the hour hand at (3 + 30.5/60)·30 = 105.25 degrees.
            double minutes = time.Minute + time.Second / 60.0;
            using (Pen hour = new Pen(Color.Black, 3))
                g.DrawLine(hour, centre, Point(centre, (time.Hour % 12 + minutes / 60.0) * 30, size * 0.25f));
            using (Pen minute = new Pen(Color.Black, 2))
                g.DrawLine(minute, centre, Point(centre, minutes * 6, size * 0.38f));
            // The second hand uses whole seconds only, so it jumps 6 degrees at a time.
            g.DrawLine(Pens.DarkRed, centre, Point(centre, time.Second * 6, size * 0.42f));
        }

        /// <summary>The point at this many degrees clockwise from twelve, this far from the centre.</summary>
        private static PointF Point(PointF centre, double degrees, float length)
        {
            double radians = degrees * Math.PI / 180.0;
            // Sine gives x and cosine is subtracted from y because screen y grows downward; 90
            // degrees gives (centre.X + length, centre.Y), three o'clock.
            return new PointF(centre.X + (float)(Math.Sin(radians) * length), centre.Y - (float)(Math.Cos(radians) * length));
        }
    }

    /// <summary>A digital clock that shows the time as HH:mm:ss and the date beneath it.</summary>
    public class CuteDigiClock : Label
    {
        public CuteDigiClock(Panel parent, DateTime time)
        {
            AutoSize = false;
            Size = new Size(140, 48);
            TextAlign = ContentAlignment.MiddleCenter;
            BackColor = Color.Black;
            ForeColor = Color.LimeGreen;
            Font = new Font(FontFamily.GenericMonospace, 12F, FontStyle.Bold);
            Update(time);
            parent.Controls.Add(this);
        }

        public void Update(DateTime time)
        {
            // HH is the 24-hour hour; the day name and the separators come from the current
            // culture.
            Text = time.ToString("HH:mm:ss") + Environment.NewLine + time.ToString("ddd dd-MM-yyyy");
        }
    }
}
