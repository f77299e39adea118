using System;
using System.Text;

namespace RenviRen.Routes
{
    public class FlankItem
    {
        /// <summary>
        /// Underlying switch (object) for this item
        /// </summary>
        private Switch item;
        /// <summary>
        /// is this a desire (otherwise, it is an option)
        /// </summary>
        private bool wish;
        /// <summary>
        /// In state required for this flankitem to combine with the current route.
        /// </summary>
        private Switch.State requiredState;

        /// <summary>
        /// Populates a new flank item.
        /// </summary>
        public FlankItem(Switch item, Switch.State requiredState, bool isWish)
        {
            this.item = item;
            this.requiredState = requiredState;
            this.Wish = isWish;
        }

        /// <summary>
        /// Item stays null until set; Show, Hide and ToString need it set.
        /// </summary>
        public FlankItem() { }

        /// <summary>
        /// Required state must be enforced
        /// </summary>
        public bool Wish
        {
            set
            {
                this.wish = value;
            }
            get
            {
                return this.wish;
            }
        }

        /// <summary>
        /// The switch
        /// </summary>
        public Switch Item
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
            }
        }

        /// <summary>
        /// The required state
        /// </summary>
        public Switch.State RequiredState
        {
            get
            {
                return this.requiredState;
            }
            set
            {
                this.requiredState = value;
            }
        }

        /// <summary>
        /// Lock it and show
        /// </summary>
        public void Show()
        {
            // The lock is released first so the position can be changed here; it is set again only
            // after the point and any coupled point are in RequiredState.
            item.Locked = false;

            // Sound stays off while the flank point is set, and is switched back on before Show
            // returns.
            item.SuppressSound = true;
            item.SwitchState = RequiredState;
            if (item.CoupledWith != null)
            {
                item.CoupledWith.SuppressSound = true;
                // A coupled point is given the same RequiredState as its partner and locked with
                // it, so neither can move alone.
                item.CoupledWith.SwitchState = RequiredState;
                item.CoupledWith.SuppressSound = false;
                item.CoupledWith.Locked = true;
            }
            item.SuppressSound = false;
            item.Locked = true;
        }

        /// <summary>
        /// Unlock and hide.
        /// </summary>
        public void Hide()
        {
            // The coupled point is unlocked too, since Show locked both; the positions are left as
            // they are.
            item.Locked = false;
            if (item.CoupledWith != null)
            {
                item.CoupledWith.Locked = false;
            }
        }

        /// <summary>
        /// I wish listing stringl
        /// </summary>
        public override String ToString()
        {
            System.Text.StringBuilder builder = new StringBuilder();

            builder.Append("Sw ");
            builder.Append(this.Item.Description);
            builder.Append(" in ");
            // Only the first letter of the state name is shown; an empty name would make Substring
            // throw.
            builder.Append(this.requiredState.ToString().Substring(0, 1));

            if (this.Wish)
            {
                builder.Append(" {Wish} ");
            }
            return builder.ToString();
        }

    }
}
