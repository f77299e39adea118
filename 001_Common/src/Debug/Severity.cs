namespace Common.Debug
{
    /// <summary>
    /// How much a debug message matters, from the least to the most.
    /// </summary>
    public enum Severity
    {
        Nonsense,
        Trivial,
        Debug,
        Low,
        Normal,
        Information,
        Warning,
        Error,
        Severe,
        Critical
    }
}
