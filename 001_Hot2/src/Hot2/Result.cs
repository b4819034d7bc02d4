namespace Hot2
{
    /// <summary>
    /// A stage's outcome, sent as a number with the stage-end event.
    /// </summary>
    public enum Result
    {
        E_WIN,
        E_LOSE,
    }
}
