/*
 * Declares three (object, EventArgs) handler types for button presses and changes.
 */
using System;

namespace RenviRen.UI.Buttons
{
    public delegate void OnEndButtonPress(object sender, EventArgs e);
    public delegate void OnEndButtonPressPrevent(object sender, EventArgs e);
    public delegate void OnChange(object sender, EventArgs e);
}
