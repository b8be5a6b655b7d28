namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Represents a measurement with a value.
    /// </summary>
    /// <typeparam name="TMeasuredValue">The domain of the value measured.  If measuring a Temperature this is <c>float</c>.</typeparam>
    public interface IMeasurement<TMeasuredValue> : IMeasurement
    {
        /// <summary>
        /// The measured amount, in the domain given by TMeasuredValue.
        /// </summary>
        TMeasuredValue Value { get; }
    }
}
