namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Describes sql join condition
    /// </summary>
    public enum SqlJoinCondition
    {
        /// <summary>
        /// And condition
        /// </summary>
        And,

        /// <summary>
        /// Or condition
        /// </summary>
        Or
    }
}
