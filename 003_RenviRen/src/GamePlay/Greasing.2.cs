namespace RenviRen.GamePlay
{
    /// <summary>
    /// Passes the greasing item itself as sender.
    /// </summary>
    public delegate void GreasingUpdated(Greasing sender);
}
