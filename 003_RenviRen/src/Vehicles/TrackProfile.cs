/*
 * Keeps an ordered list of points on the track ahead, each with a distance, a speed and a unique
 * name, and draws them on a PictureBox as a stepped chart of speed against distance. After
 * construction or Clear the list holds one FrontOfTrain item at distance 0. Add inserts further
 * items in ascending distance order and ignores names already present, using the FindPosition and
 * FindName predicates. Render scales distance so that 3000 units span the width and speed so that
 * 300 units span the height, labels the points, and adds a triangle marker for the current speed.
 * Track looks up a speed by matching a track's Description to an item name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace RenviRen.Vehicles
{
    public class TrackProfile
    {
        /// <summary>
        /// Add keeps this sorted by ascending Distance. Render draws neighbouring items as
        /// connected steps and relies on that order.
        /// </summary>
        List<ProfileItem> profile;

        /// <summary>
        /// Outline of the speed marker: a right-pointing triangle 6 pixels tall and 10 wide. Render
        /// only moves copies of these points and never changes them.
        /// </summary>
        Point[] trianglePoints;

        /// <summary>
        /// Says whether the next label goes above or below its point. Render resets it to true and
        /// flips it after each label, so neighbouring labels alternate.
        /// </summary>
        bool above = true;

        public TrackProfile()
        {
            profile = new List<ProfileItem>();
            profile.Add(new ProfileItem(0, 0, "FrontOfTrain"));

            trianglePoints = new Point[3];
            trianglePoints[0] = new Point(0, 0);
            trianglePoints[1] = new Point(0, 6);
            trianglePoints[2] = new Point(10, 3);
        }

        /// <summary>
        /// A single item has nothing to span, so its scale is 1. Otherwise Width - 20 pixels cover
        /// 3000 units. ScalePoint already passes width - 20, so 40 pixels are lost in all: a
        /// 640-pixel canvas gives 600 / 3000 = 0.2 pixels per unit.
        /// </summary>
        private double ScaleX(int Width)
        {
            if (profile.Count == 1)
            {
                return 1;
            }
            else
            {
                double scale = (Width - 20) / 3000.0;
                return scale;
            }
        }
        /// <summary>
        /// Maps 300 speed units onto the full height, so a 150-pixel canvas gives 0.5 pixels per
        /// unit. A single-item profile uses a scale of 1 whatever the canvas size.
        /// </summary>
        private double ScaleY(int Height)
        {
            if (profile.Count == 1)
            {
                return 1;
            }
            else
            {
                double scale = Height / 300.0;
                return scale;
            }
        }

        public ProfileItem this[int index]
        {
            get
            {
                return profile[index];
            }
        }
        public int Count
        {
            get
            {
                return profile.Count;
            }
        }

        /// <summary>
        /// Resets the profile to it's default state, with the drivers cab
        /// speed seting and the front of the train.
        /// </summary>
        /// <param name="speed"></param>
        public void Clear(double speed)
        {
            profile.Clear();
            profile.Add(new ProfileItem(0, speed, "FrontOfTrain"));
        }

        /// <summary>
        /// Negative distances are dropped silently. The new item goes in at the first item whose
        /// Distance is at least the new distance. With items at 0, 500 and 1200, distance 800 goes
        /// in at index 2, and 1500 matches nothing and is appended. A new item at an equal distance
        /// goes before the existing one. If the name is already in the list, nothing changes, even
        /// when distance or speed differ.
        /// </summary>
        public void Add(double distance, double speed, string name)
        {
            if (distance >= 0)
            {
                // Comparison delegate to return positio of item.
                FindPosition find_pos = new FindPosition(distance);
                // comparison delegate to find expisting objects.
                FindName find_name = new FindName(name);

                int list_pos = profile.FindIndex(find_pos.Match);
                bool exists = profile.FindIndex(find_name.Match) != -1;

                if (!exists)
                {
                    //Insert items in the profile to maintain order.
                    profile.Insert((list_pos == -1) ? profile.Count : list_pos, new ProfileItem(distance, speed, name));
                }
            }
        }

        /// <summary>
        /// Uses the same insertion and duplicate-name rules as the other overload, but takes a
        /// whole-number speed and stores signalObs in the item's Observed property.
        /// </summary>
        public void Add(double distance, int speed, string name, object signalObs)
        {
            if (distance >= 0)
            {
                // Comparison delegate to return positio of item.
                FindPosition find_pos = new FindPosition(distance);
                // comparison delegate to find expisting objects.
                FindName find_name = new FindName(name);

                int list_pos = profile.FindIndex(find_pos.Match);
                bool exists = profile.FindIndex(find_name.Match) != -1;

                if (!exists)
                {
                    //Insert items in the profile to maintain order.
                    profile.Insert((list_pos == -1) ? profile.Count : list_pos, new ProfileItem(distance, speed, name, signalObs));
                }
            }
        }

        /// <summary>
        /// Gets the track physical profile in a presentable format.
        /// </summary>
        public void Render(PictureBox canvas, int currentSpeed)
        {
            Font fApparatus = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel);

            above = true;
            // The bitmap is created once, at the canvas size at that moment, and reused on later
            // calls. It keeps that size if the canvas is later resized.
            if (canvas.Image == null)
            {
                canvas.Image = new Bitmap(canvas.Width, canvas.Height);
            }
            Graphics g = Graphics.FromImage(canvas.Image);

            g.Clear(Color.White);
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // Each pass draws the step to the next item and labels that next item. In the
            // multi-item case the first item is therefore never marked or labelled, and the last
            // item is handled by the final branch.
            for (int x = 0; x < profile.Count; x++)
            {
                // A lone item is drawn as one marked point at distance 0 and its own speed, with a
                // scale of 1 on both axes.
                if (profile.Count == 1)
                {
                    Point pt = ScalePoint(0, profile[x].Speed, canvas.Width, canvas.Height);
                    Point pt2 = ScalePoint(canvas.Width, profile[x].Speed, canvas.Width, canvas.Height);

                    g.DrawRectangle(Pens.Black, new Rectangle(pt.X - 2, pt.Y - 2, 4, 4));
                    SizeF sz = g.MeasureString(profile[x].Name, fApparatus);
                    // The label is right-aligned to its point by shifting it left by the measured
                    // text width. It sits 15 pixels above or 10 pixels below the point.
                    pt.Offset((int)sz.Width * -1, (above) ? -15 : 10);
                    above = !above;
                    g.DrawString(profile[x].Name, fApparatus, new SolidBrush(Color.Black), pt);
                }
                else if (x < profile.Count - 1)
                {
                    // Between two items the line runs at the higher of their two speeds. For a
                    // drop or an equal speed, it stays level at the current speed up to the next
                    // item and then falls. For a rise, it climbs at the current item and then runs
                    // level. For example, speeds 80 then 40 give a level line at 80 that falls at
                    // the second item.
                    if (profile[x].Speed >= profile[x + 1].Speed)
                    {
                        Point toDrop = ScalePoint(profile[x].Distance, profile[x].Speed, canvas.Width, canvas.Height);
                        Point toStay = ScalePoint(profile[x + 1].Distance, profile[x].Speed, canvas.Width, canvas.Height);
                        Point toDot = ScalePoint(profile[x + 1].Distance, profile[x + 1].Speed, canvas.Width, canvas.Height);

                        //1st line section.
                        g.DrawLine(Pens.Black, toDrop, toStay);
                        //2nd line section.
                        g.DrawLine(Pens.Black, toStay, toDot);

                        //Draw a rectangle 4 pixels width around the point for 
                        //a bit of a visualisation "ooomph".
                        g.DrawRectangle(Pens.Black, new Rectangle(toDot.X - 2, toDot.Y - 2, 4, 4));
                        SizeF textLength = g.MeasureString(profile[x + 1].Name, fApparatus);
                        toDot.Offset((int)textLength.Width * -1, (above) ? -15 : 10);
                        // The last item's label is skipped here because the final branch draws it.
                        if (x < profile.Count - 2)
                        {
                            g.DrawString(profile[x + 1].Name, fApparatus, new SolidBrush(Color.Black), toDot);
                        }
                    }
                    else
                    {
                        Point toDrop = ScalePoint(profile[x].Distance, profile[x].Speed, canvas.Width, canvas.Height);
                        Point toStay = ScalePoint(profile[x].Distance, profile[x + 1].Speed, canvas.Width, canvas.Height);
                        Point toDot = ScalePoint(profile[x + 1].Distance, profile[x + 1].Speed, canvas.Width, canvas.Height);

                        //1st line section.
                        g.DrawLine(Pens.Black, toDrop, toStay);
                        //2nd line section.
                        g.DrawLine(Pens.Black, toStay, toDot);

                        //Draw a rectangle 4 pixels width around the point for 
                        //a bit of a visualisation "ooomph".
                        g.DrawRectangle(Pens.Black, new Rectangle(toDot.X - 2, toDot.Y - 2, 4, 4));
                        SizeF textLength = g.MeasureString(profile[x + 1].Name, fApparatus);
                        toDot.Offset((int)textLength.Width * -1, (above) ? -15 : 10);
                        if (x < profile.Count - 2)
                        {
                            g.DrawString(profile[x + 1].Name, fApparatus, new SolidBrush(Color.Black), toDot);
                        }
                    }
                    above = !above;
                }
                else
                {
                    // Draws a vertical line at the last item's distance, from the previous item's
                    // speed to the last item's own speed, then marks and labels that point.
                    Point toDrop = ScalePoint(profile[x].Distance, profile[x - 1].Speed, canvas.Width, canvas.Height);
                    Point toDot = ScalePoint(profile[x].Distance, profile[x].Speed, canvas.Width, canvas.Height);

                    //1st line section.
                    g.DrawLine(Pens.Black, toDrop, toDot);

                    //Draw a rectangle 4 pixels width around the point for 
                    //a bit of a visualisation "ooomph".
                    g.DrawRectangle(Pens.Black, new Rectangle(toDot.X - 2, toDot.Y - 2, 4, 4));
                    toDot.Offset((int)g.MeasureString(profile[x].Name, fApparatus).Width * -1, (above) ? -15 : 10);
                    g.DrawString(profile[x].Name, fApparatus, new SolidBrush(Color.Black), toDot);
                    above = !above;
                }
            }

            GraphicsPath triangle = new GraphicsPath();
            triangle.StartFigure();

            // currentSpeed is multiplied by 3.6 and then given the same scaling and flip as
            // ScalePoint. Example: currentSpeed 10 on a 300-pixel multi-item canvas gives 36
            // pixels, so y = 264.
            int y = ((int)(-1 * ((currentSpeed * 3.6) * ScaleY(canvas.Height))) + canvas.Height);

            // The edges are built from copies of the stored points moved down by y at x 0. With y
            // = 264 the corners are (0,264), (0,270) and (10,267), so the tip sits 3 pixels below
            // y.
            triangle.AddLine(Offset(trianglePoints[0], 0, y), Offset(trianglePoints[1], 0, y));
            triangle.AddLine(Offset(trianglePoints[1], 0, y), Offset(trianglePoints[2], 0, y));
            triangle.AddLine(Offset(trianglePoints[2], 0, y), Offset(trianglePoints[0], 0, y));
            triangle.CloseFigure();
            g.FillPath(Brushes.Black, triangle);

            g.Dispose();
            canvas.Invalidate();
        }

        /// <summary>
        /// Point is a struct, so only the copy is offset and trianglePoints keeps its values for
        /// the next Render.
        /// </summary>
        private Point Offset(Point point, int dx, int dy)
        {
            Point pt = new Point(point.X, point.Y);
            pt.Offset(dx, dy);
            return pt;
        }

        /// <summary>
        /// Converts a distance and a speed to pixels, flipping speed so that higher speeds sit
        /// higher on screen. On a 640 by 300 multi-item canvas, distance 1500 gives x = 1500 * 0.2
        /// = 300 and speed 100 gives y = 300 - 100 = 200. Both results are truncated to int.
        /// </summary>
        private Point ScalePoint(double distance, double speed, int width, int height)
        {
            int speedScaled, distanceScaled;
            //Height is reversed in computer drawing, so 0,0
            //is actually at the top left, not the bottom left.
            int speedTemp = (int)(speed * ScaleY(height));
            distanceScaled = (int)(distance * ScaleX(width - 20));

            speedScaled = ((-1 * (speedTemp)) + height);

            return new Point(distanceScaled, speedScaled);
        }

        /// <summary>
        /// Writes each item as {name distance speed} in stored order, with two spaces after each
        /// one, including the last.
        /// </summary>
        public override string ToString()
        {
            StringBuilder temp = new StringBuilder();
            foreach (ProfileItem t in profile)
            {
                temp.Append(t.ToString());
                temp.Append("  ");
            }
            return temp.ToString();
        }

        /// <summary>
        /// Gets the profile speed for the supplied track object
        /// </summary>
        internal double Track(Track aheadPeeked)
        {
            // Returns the speed of the first item whose Name exactly equals
            // aheadPeeked.Description. With no match it returns 0.0, the same value an item with
            // speed 0 would give.
            double speedRestricted = 0.0;
            foreach (ProfileItem track in this.profile)
            {
                if (aheadPeeked.Description == track.Name)
                {
                    speedRestricted = track.Speed;
                    break;
                }   
            }
            return speedRestricted;
        }
    }

    /// <summary>
    /// Builds the predicate for List.FindIndex: Match is true for items whose Distance is at least
    /// the stored distance. On the sorted profile this finds the insertion point for a new item.
    /// Each read of Match returns a new delegate.
    /// </summary>
    public class FindPosition
    {
        double distance;
        public FindPosition(double distance)
        {
            Distance = distance;
        }
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
            }
        }
        public Predicate<ProfileItem> Match
        {
            get
            {
                return new Predicate<ProfileItem>(IsMatch);
            }
        }
        private bool IsMatch(ProfileItem profileItem)
        {
            if (profileItem.Distance < distance)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Builds a predicate that matches items whose Name equals the stored name by ordinal,
    /// case-sensitive comparison. Add uses it to keep names unique.
    /// </summary>
    public class FindName
    {
        string name;
        public FindName(string name)
        {
            Name = name;
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public Predicate<ProfileItem> Match
        {
            get
            {
                return new Predicate<ProfileItem>(IsMatch);
            }
        }
        private bool IsMatch(ProfileItem profileItem)
        {
            if (profileItem.Name == Name)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// One point of the profile. Observed stays null unless it is set through the four-argument
    /// constructor or the property.
    /// </summary>
    public class ProfileItem
    {
        double distance;
        double speed;
        string name;
        object observed;

        public object Observed
        {
            get { return observed; }
            set { observed = value; }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
            }
        }
        public ProfileItem(double distance, double speed, string name)
        {
            Distance = distance;
            Speed = speed;
            Name = name;
        }
        public ProfileItem(double distance, double speed, string name, object observed)
        {
            Distance = distance;
            Speed = speed;
            Name = name;
            this.Observed = observed;
        }
        public override string ToString()
        {
            string toString = "{" + Name + " " + Distance.ToString() + " " + Speed.ToString() + "}";
            return toString;
        }
    }

}
