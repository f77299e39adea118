using System;

namespace RenviRen.UI.Buttons {
    /// <summary>A delegate which is triggered when the user ends a warning.</summary>
    /// <param name="sender">The button object that was pressed.</param>
    /// <param name="e">Additionial information.</param>
    public delegate void OnEndButtonWarningChange(object sender, EventArgs e);

    /// <summary>A delegate which is triggered when the user pressed whistle.</summary>
    /// <param name="sender">The button object that was pressed.</param>
    /// <param name="e">Additionial information.</param>
    public delegate void SendButtonDown(object sender, EventArgs e);

    /// <summary>A delegate which is triggered when the user released whistle.</summary>
    /// <param name="sender">The button object that was released.</param>
    /// <param name="e">Additionial information.</param>
    public delegate void SendButtonUp(object sender, EventArgs e);

    /// <summary>The state of the switch button.</summary>
	public enum SwitchKeyState {
        /// <summary>None pressed.</summary>
        Normal,
        /// <summary>Neutral pressed.</summary>
        Neutral,
        /// <summary>Reverse pressed.</summary>
        Reverse
    }
}
