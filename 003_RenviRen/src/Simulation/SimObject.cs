/*
 * Event payloads for the simulation view: hover text, a design click carrying the clicked object
 * and an add flag, and a mouse rectangle, each held in a public field set by its constructor.
 */
#pragma warning disable 1591

namespace RenviRen.Simulation
{
    using System;
    using System.Drawing;

    public class SimObjectHoverArgs : EventArgs
    {
        public string Text;

        public SimObjectHoverArgs(string Text)
        {
            this.Text = Text;
        }
    }

    public class SimObjectDesignClickArgs : EventArgs
    {
        public object obj;

        public bool add;

        public SimObjectDesignClickArgs(object obj, bool add)
        {
            this.obj = obj;
            this.add = add;
        }
    }

    public class MouseRectArgs : EventArgs
    {
        public Rectangle rect;
        public MouseRectArgs(Rectangle rect)
        {
            this.rect = rect;
        }
    }

    
}
