using System;

namespace Lantedor.StreamManagement.Role.Common
{
    /// <summary>
    /// List of Guids that can be referenced throughout the solution.
    /// </summary>
    public static class Guids
    {
        /// <summary>
        /// Static readonly because a Guid cannot be declared as a C# const.
        /// </summary>
        public static readonly Guid StreamFilterRedirector = new Guid("{9D0CB84E-FAC9-4c0d-B530-F6BCF183C8DB}");
        public static readonly Guid StreamTypeRedirector = new Guid("{77A1AD42-8D37-4f18-9B79-ACC443ED2F85}");
    }
}
