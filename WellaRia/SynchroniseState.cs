namespace WellaRia
{
    /// <summary>
    /// The state NetworkPlayer.SyncState holds. The engine names no states of its own.
    /// </summary>
    public enum SynchroniseState
    {
    }
}
