namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Interface to object that helps manage range data.
    /// </summary>
    /// <typeparam name="T">The type of the range</typeparam>
    public interface IRangeDataHelper<T>
    {
        /// <summary>
        /// Compares two values.
        /// </summary>
        /// <param name="first">First value</param>
        /// <param name="next">Second value</param>
        /// <returns>Returns -1 if first is smaller than second, 0 if both values are equals, and 1 if first is greater than second.</returns>
        int Compare(T first, T next);

        /// <summary>
        /// Increments the value.
        /// </summary>
        /// <param name="value">The value to increment</param>
        /// <returns>The incremented value</returns>
        T Increments(T value);

        /// <summary>
        /// Decrements the value
        /// </summary>
        /// <param name="value">Value to decrement.</param>
        /// <returns>The decremented value.</returns>
        T Decrements(T value);

        /// <summary>
        /// Creates a range from two values
        /// </summary>
        /// <param name="start">The start of the range</param>
        /// <param name="end">The end of the range</param>
        IRange<T> CreateRange(T start, T end);
    }
}
