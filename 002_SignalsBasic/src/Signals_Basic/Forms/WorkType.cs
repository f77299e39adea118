namespace Signals_Basic.Forms
{
    /// <summary>
    /// The kinds of planned works, by the number Main gives them: catenary earthing (0) is work
    /// on the infrastructure, a track possession (1) takes signals out of use.
    /// </summary>
    public enum WorkType
    {
        INFRA = 0,
        SIGNAL = 1
    }
}
