using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Describes an abstract range of data
    /// </summary>
    /// <typeparam name="T">Type of the range</typeparam>
    public interface IRange<T>
    {
        /// <summary>
        /// Gets or sets the beginning of the range
        /// </summary>
        T Start { get; set; }

        /// <summary>
        /// Gets or sets the end of the range
        /// </summary>
        T End { get; set; }

        /// <summary>
        /// Determines whether a value is in tha range
        /// </summary>
        /// <param name="value">The value of the range</param>
        bool IsInRange(T value);

        /// <summary>
        /// Gets the range
        /// </summary>
        List<T> GetRange(int count);
    }
}
