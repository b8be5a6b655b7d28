namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Describes the sql equality operator
    /// </summary>
    public enum SqlEqualityOperator
    {
        /// <summary>
        /// Equals to
        /// </summary>
        Equals,

        /// <summary>
        /// Like operator
        /// </summary>
        Like,

        /// <summary>
        /// Less than operator
        /// </summary>
        LessThan
    }
}
