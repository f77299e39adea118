using System;
using System.IO;
using RenviRen.UI;
using Common.Helpers;
using System.Drawing;
using System.Resources;
using RenviRen.Simulation;

namespace RenviRen.UI.Buttons
{
    public class EndButton
    {
        /// <summary>
        /// Defines end button direction.
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// Direction is left.
            /// </summary>
            Left = 1,
            /// <summary>
            /// Direction is right.
            /// </summary>
            Right = 0
        }
        /// <summary>
        /// Defines end button type.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Used with WayOut command.
            /// </summary>
            Blue,
            BlueUp,
            BlueDown,
            /// <summary>
            /// Used with RTSCommand command.
            /// </summary>
            Black,
            BlackDown,
            BlackUp,
            /// <summary>
            /// Used with release main signal.
            /// </summary>
            Red,
            RedUp,
            RedDown
        }

        DangerLabel label;
        DangerLabel hook;

        DangerLabel.OrientationType labelOrientation;
        public DangerLabel.OrientationType LabelOrientation
        {
            get { return labelOrientation; }
            set { labelOrientation = value; }
        }

        /// <summary>
        /// Location of end button.
        /// </summary>
        Point location;
        string description;
        /// <summary>
        /// Type of button.
        /// </summary>
        public Type type;
        /// <summary>
        /// Direction of button.
        /// </summary>
        public Direction direction;
        /// <summary>
        /// If this button can be pressed.
        /// </summary>
        Boolean canPress;
        /// <summary>
        /// If the default pressing sounds should be cut off.
        /// </summary>
        Boolean soundsOff;
        /// <summary>
        /// Number of button.
        /// </summary>
        int number;

        ResourceManager rm;
        Common.Helpers.XMLTree soundTree;

        /// <summary>
        ///Human-readable form, e.g. "48-1"
        /// </summary>
        public String FriendlyName { get { return description; } }

        #region Events

        /// <summary>
        /// Event that fires, when button is pressed.
        /// </summary>
        public event OnEndButtonPress onPress;

        /// <summary>
        /// Event that fires, when attempting to press the button, while it is locked.
        /// </summary>
        public event OnEndButtonPressPrevent onPressPrevent;

        public event OnEndButtonWarningChange onWarningChange;

        #endregion

        //this is for signal falshing in dark territory
        Boolean darkterr; 

        public override string ToString()
        {
            return description;
        }

        public int Number
        {
            get
            {
                return number;
            }
        }

        /// <summary>
        /// Constructor of signalling end button.
        /// </summary>
        /// <param name="number">Button number</param>
        /// <param name="description">Button description</param>
        /// <param name="location">Location</param>
        public EndButton(
            int number,
            string description,
            Point location,
            Boolean darkterritory,
            DangerLabel.OrientationType LabelOrientation,
            ResourceManager rm,
            Common.Helpers.XMLTree soundTree
            )
        {
            this.description = description;
            this.location = location;
            this.number = number;
            this.rm = rm;
            this.soundTree = soundTree;
            this.LabelOrientation = LabelOrientation;
            // Any is resolved once into Up or Down, about half of the time each, so label
            // placement never sees Any.
            if (this.LabelOrientation == DangerLabel.OrientationType.Any)
            {
                Random r = new Random();
                int x = r.Next(1000);
                this.LabelOrientation = (x > 500 ? DangerLabel.OrientationType.Up : DangerLabel.OrientationType.Down);
            }
            this.DarkTerritory = darkterritory;
            // Every button starts out pressable. Nothing shown here clears canPress, so Press
            // raises onPress.
            canPress = true;
        }

        public Stream PressSound
        {
            get
            {
                // A new stream is opened on every read, and the caller has to dispose of it.
                return rm.GetStream(soundTree.GetString("Sound", "EndButtonPressed"));
            }
        }

        public Boolean DarkTerritory
        {
            get { return darkterr; }
            set { darkterr = value; }
        }

        public Boolean SuppressSound
        {
            get { return soundsOff; }
            set { soundsOff = value; }
        }

        /// <summary>
        /// End button location.
        /// </summary>
        public Point Location
        {
            get { return location; }
        }
        /// <summary>
        /// End button type.
        /// </summary>
        public Type ButtonType
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Presses the end button.
        /// </summary>
        public void Press()
        {
            if (canPress)
            {
                this.OnPress(new EventArgs());
            }
            else
            {
                this.OnPressPrevented(new EventArgs());
            }
        }

        /// <summary>
        /// Fires the onPress event.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected void OnPress(EventArgs e)
        {
            if (onPress != null)
            {
                onPress(this, e);
            }
        }

        /// <summary>
        /// Fires the onPressprevention event.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected void OnPressPrevented(EventArgs e)
        {
            if (onPressPrevent != null)
            {
                onPressPrevent(this, e);
            }
        }


        /// <summary>
        /// Adding a label when there already is one does nothing and tells no listener. The label
        /// uses this button's orientation.
        /// </summary>
        public void AddDangerLabel()
        {
            if (label == null)
            {
                label = new DangerLabel(DangerLabel.ItemType.EndButton, this.LabelOrientation);
                DrawLabelAndHook(new EventArgs());
            }
        }
        /// <summary>
        /// Removing when there is no label does nothing and raises no event.
        /// </summary>
        public void RemoveDangerLabel()
        {
            if (label != null)
            {
                label = null;
                DrawLabelAndHook(new EventArgs());
            }
        }
        /// <summary>
        /// The hook is separate from the label and always points down, whatever the button's
        /// orientation.
        /// </summary>
        public void AddDangerHook()
        {
            if (hook == null)
            {
                hook = new DangerLabel(DangerLabel.ItemType.EndButton, DangerLabel.OrientationType.Down);
                DrawLabelAndHook(new EventArgs());
            }
        }
        public void RemoveDangerHook()
        {
            if (hook != null)
            {
                hook = null;
                DrawLabelAndHook(new EventArgs());
            }
        }

        public Boolean HasDangerLabel()
        {
            return (!(label == null));
        }
        public Boolean HasDangerHook()
        {
            return (!(hook == null));
        }

        /// <summary>
        /// One event covers changes to both the label and the hook. Listeners check HasDangerLabel
        /// and HasDangerHook to see which ones are shown.
        /// </summary>
        protected virtual void DrawLabelAndHook(EventArgs eventArgs)
        {
            if (onWarningChange != null)
            {
                onWarningChange(this, eventArgs);
            }
        }

        /// <summary>
        /// Offsets come from the EndButton section under keys such as Down_X, added to the button's
        /// location. An offset of 4,12 at (50,60) gives (54,72).
        /// </summary>
        internal Point LabelLocation(XMLTree dangerLabelTree)
        {
            string x = LabelOrientation.ToString() + "_X";
            string y = LabelOrientation.ToString() + "_Y";
            string param = dangerLabelTree.GetString("EndButton", x);
            int offsetX = Convert.ToInt32(param);
            string param2 = dangerLabelTree.GetString("EndButton", y);
            int offsetY = Convert.ToInt32(param2);
            return new Point(offsetX + this.Location.X, offsetY + this.Location.Y);
        }
        /// <summary>
        /// Always reads the Down keys of the EndButtonHook section, which matches the hook's fixed
        /// Down orientation.
        /// </summary>
        internal Point HookLocation(XMLTree dangerLabelTree)
        {
            string param = dangerLabelTree.GetString("EndButtonHook", "Down_X");
            int offsetX = Convert.ToInt32(param);
            string param2 = dangerLabelTree.GetString("EndButtonHook", "Down_Y");
            int offsetY = Convert.ToInt32(param2);
            return new Point(offsetX + this.Location.X, offsetY + this.Location.Y);
        }
    }
}
