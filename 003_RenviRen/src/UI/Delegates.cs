using System;

using RenviRen;
using RenviRen.Simulation;
using RenviRen.Vehicles;

namespace RenviRen.UI
{
    /// <summary>
    /// Carries the new salary value.
    /// </summary>
    public delegate void SalaryChange(int newValue);

    /// <summary>
    /// Sends a text item to the notebook.
    /// </summary>
    /// <param name="text">The Text to send to the Notebook.</param>
    public delegate void OnSendItemToNotebook(String text);
}
