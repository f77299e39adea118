/*
 * A two-state button shown alongside switch keys. Press and Release first set State and then raise
 * OnDown or OnUp with the button as sender, so handlers already see the new state. The constructor
 * stores only the names in switchKeyLinks; the switchKeys array is left for other code to fill.
 */
using System;
using Common.Helpers;
using System.Drawing;
using System.Resources;

namespace RenviRen.UI.Buttons
{
	/// <summary>
	/// Represents a button that is usually displayed alongside switch keys.
	/// </summary>
	public class SendButton
	{
		#region attrs
		public string[] switchKeyLinks;
		public SwitchKey[] switchKeys;
		
		public State state;
		private Point location;
		private ResourceManager rm;
        private XMLTree soundTree;
		#endregion
		#region events
		public event SendButtonDown OnDown;
		public event SendButtonUp OnUp;
		#endregion
		#region constructor
		public SendButton(Point location, string[] switchKeyLinks, ResourceManager rm, XMLTree soundTree)
		{
			this.location = location;
			this.rm = rm;
			this.soundTree = soundTree;
			this.switchKeyLinks = switchKeyLinks;
            state = State.Up;
		}
		#endregion
		#region get/set
		public Point Location
		{
			get
			{
				return this.location;
			}
		}
		#endregion
		#region enums
		public enum State { Up, Down };
		#endregion
		#region public
		public void Press()
		{
			this.state = State.Down;
			this.OnSendButtonDown(new EventArgs());
		}

		public void Release()
		{
			this.state = State.Up;
			this.OnSendButtonUp(new EventArgs());
		}
		#endregion
		#region private

		/// <summary>
		/// Protected and virtual so a subclass can change how the events are raised; with no
		/// subscribers, nothing happens.
		/// </summary>
		protected virtual void OnSendButtonDown(EventArgs e)
		{
			if(OnDown != null)
			{
				OnDown(this, e);
			}
		}

		protected virtual void OnSendButtonUp(EventArgs e)
		{
			if(OnUp != null)
			{
				OnUp(this, e);
			}
		}

		#endregion
	}
}
