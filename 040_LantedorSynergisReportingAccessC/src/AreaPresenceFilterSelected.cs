namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// This enum indicates the area presence report filter options
    /// </summary>
    public enum AreaPresenceFilterSelected
    {
        /// <summary>
        /// Only Area filter is provided
        /// </summary>
        OnlyAreas,

        /// <summary>
        /// Only Cardholder filter is provided
        /// </summary>
        OnlyCardholders,

        /// <summary>
        /// Both Area and Cardholder filter is provided
        /// </summary>
        BothAreaAndCardholders
    }
}
