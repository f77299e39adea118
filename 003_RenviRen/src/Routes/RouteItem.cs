/*
 * Wraps one element of a route, either a track or a switch, together with the switch position the
 * route needs and an optional flank protection for tracks. Callers inspect the element through
 * Type, AsTrack and AsSwitch, and String renders a short text description of the item.
 */
using System;
using System.Text;
using System.Windows.Forms;

using RenviRen;

using RenviRen.Routes;
using RenviRen.Simulation;

namespace RenviRen.Routes
{
    public class RouteItem
    {
        /// <summary>
        /// Holds only a Track or a Switch, since the constructors accept nothing else.
        /// </summary>
        private object element;
        private Switch.State state;
       
        private bool hilit;

        private Flank protection;

        public RouteItem(Track element)
        {
            this.element = element;
            // Track items have no position of their own, so they carry OutOfCorrespondence as
            // RequiredState.
            this.state = Switch.State.OutOfCorrespondence;
        }

        public RouteItem(Track element, Flank protection)
        {
            this.element = element;
            this.protection = protection;
            this.state = Switch.State.OutOfCorrespondence;
        }
       

        public RouteItem(Switch element, Switch.State state)
        {
            this.element = element;
            this.state = state;
        }

        public bool HiLit
        {
            get { return hilit; }
            set
            {
                // Only stores the flag; setting it has no other effect.
                if (this.hilit != value)
                {
                    this.hilit = value;
                }
            }
        }
      
        public Switch.State RequiredState
        {
            get { return state; }
            set { state = value; }
        }

        public Flank Protection
        {
            get { return protection; }
            set { protection = value; }
        }

        /// <summary>
        /// This is the runtime type, so a subclass of Track or Switch reports the subclass.
        /// </summary>
        public Type Type
        {
            get { return element.GetType(); }
        }

        public object AsObject
        {
            get { return element; }
        }


        public Track AsTrack
        {
            get
            {
                // Returns null for a switch item, so callers must check the result before using
                // it.
                if (this.element is Track)
                {
                    return this.element as Track;
                }
                else
                {
                    return null;
                }
            }
        }

        public Switch AsSwitch
        {
            get
            {
                if (this.element is Switch)
                {
                    return this.element as Switch;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Produces, for example, "{ Track: desc } {Flank: ... }" for a track with protection, or
        /// "{ Switch: desc   OutOfCorrespondence }" for a switch; the flank part is only written
        /// for tracks.
        /// </summary>
        public string String
        {
            get
            {
                System.Text.StringBuilder data = new StringBuilder();

                if (this.element is Track)
                {
                    data.Append("{ Track: ");
                    data.Append((this.element as Track).Description);
                    data.Append(" }");

                    if (this.protection != null)
                    {
                        data.Append(" {Flank: " + this.Protection.ToString() + " }");
                    }


                }

                if (this.element is Switch)
                {
                    data.Append("{ Switch: ");
                    data.Append((this.element as Switch).Description);
                    data.Append("   ");
                    data.Append(this.state.ToString());
                    data.Append(" }");
                }

                return data.ToString();
            }
        }
    }
}
