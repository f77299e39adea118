using RenviRen.Simulation;

namespace RenviRen.GamePlay
{
    /// <summary>
    /// Handlers receive the work item that changed.
    /// </summary>
    public delegate void EngineeringWorksUpdated(EngineeringWorkItem item);
    public delegate void EngineeringWorksCompleted(EngineeringWorkItem item);
    public delegate void EngineeringWorksStarted(EngineeringWorkItem item);

    public delegate void EngineeringStarted(EngineeringWorkItem item);
    public delegate void EngineeringCompleted(EngineeringWorkItem item);
    /// <summary>
    /// Unspecified is the last value, so the default value is CatenaryEarthing, not Unspecified.
    /// </summary>
    public enum EngineeringWorkType : int { CatenaryEarthing, Unspecified }
}
