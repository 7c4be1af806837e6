namespace GameAnalyticsSDK
{
    #region enums

    /// <summary>
    /// Enum for the user's gender
    /// </summary>
    public enum GAGender
    {
        /// <summary>
        /// Default value when no gender is set.
        /// </summary>
        Undefined,

        /// <summary>
        /// A user is male.
        /// </summary>
        male,
        
        /// <summary>
        /// A user is female.
        /// </summary>
        female
    }
    #endregion
}
