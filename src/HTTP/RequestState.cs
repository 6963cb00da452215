namespace HTTP
{
    /// <summary>
    /// The state of a request
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// States advance in declared order, ending at Done.
        /// </summary>
        Waiting,
        Reading,
        Done
    }
}
