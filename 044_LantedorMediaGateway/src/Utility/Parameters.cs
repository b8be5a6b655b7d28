namespace Lantedor.Media.Gateway.Utility
{
    #region class OptionalParameter<T>

    /// <summary>
    /// Parameter that can be used to choose a value or use it from the configuration file.
    /// </summary>
    public class OptionalParameter<T>
    {
        /// <summary>
        /// Builds a parameter with no value of its own; Value stays at the default of T.
        /// </summary>
        public OptionalParameter(ConfigurationSource source)
        {
            this.Source = source;
        }

        public OptionalParameter(T value)
        {
            this.Value = value;
            this.Source = ConfigurationSource.UseSpecific;
        }

        public ConfigurationSource Source { get; }

        public T Value { get; }

        /// <summary>
        /// Update the optional parameter.
        /// </summary>
        /// <returns>The Updated parameter</returns>
        public OptionalParameter<T> Update(OptionalParameter<T> update)
        {
            // Only an update that takes its value from elsewhere replaces this one; an update
            // carrying its own value is ignored and this instance is kept.
            if (update.Source != ConfigurationSource.UseSpecific)
            {
                return update;
            }

            return this;
        }

        /// <summary>
        /// The value is kept only for UseSpecific; for any other source it is dropped.
        /// </summary>
        public static OptionalParameter<T> Build(ConfigurationSource source, T value)
        {
            if (source == ConfigurationSource.UseSpecific)
            {
                return new OptionalParameter<T>(value);
            }

            return new OptionalParameter<T>(source);
        }

    }

    #endregion
}
