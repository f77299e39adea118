using System.Windows.Forms;
using System.Resources;
using MethodInvoker=System.Windows.Forms.MethodInvoker;
using RenviRen.Simulation;
using RenviRen.UI.Sounds;
using Common.Debug;

namespace RenviRen.UI
{
	/// <summary>
	/// "Danger Label" items are used for signals and end buttons.
	/// </summary>
	public class DangerLabel
	{
		public enum ItemType { Signal, EndButton };
		/// <summary>
		/// Explicit values: Down is 0, Up is 1, Any is 2. Keep them if these numbers are stored or
		/// compared.
		/// </summary>
		public enum OrientationType { Up = 1, Down = 0, Any = 2};

		#region constructor
		public DangerLabel(ItemType itemType, OrientationType orientationType)
		{ }
		#endregion
	}
}
