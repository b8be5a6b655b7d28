namespace Lantedor.AccessControl.Utils
{
    /// <summary>A measurement of one value, the base of the subsystems' measurement kinds.</summary>
    public abstract class Measurement<TMeasuredValue> : IMeasurement<TMeasuredValue>
    {
        protected Measurement()
        {
        }

        protected Measurement(TMeasuredValue value)
        {
            Value = value;
        }

        public TMeasuredValue Value { get; set; }
    }
}
