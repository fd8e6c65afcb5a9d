namespace WellaRia
{
    /// <summary>
    /// Told that the session has ended; by then it has been disposed.
    /// </summary>
    public delegate void SessionEndedDel();
}
