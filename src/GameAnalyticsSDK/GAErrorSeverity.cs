namespace GameAnalyticsSDK
{
    #region enums

    /// <summary>
    /// Enum for the errors log level
    /// </summary>
    public enum GAErrorSeverity
    {
        /// <summary>
        /// Default value, used when no log level is set; the other values run from least to most
        /// severe.
        /// </summary>
        Undefined,
        /// <summary>
        /// A debug log level.
        /// </summary>
        Debug,
        /// <summary>
        /// A info log level.
        /// </summary>
        Info,
        /// <summary>
        /// A warning log level.
        /// </summary>
        Warning,
        /// <summary>
        /// A error log level.
        /// </summary>
        Error,
        /// <summary>
        /// A critical log level.
        /// </summary>
        Critical
    }
    #endregion
}
