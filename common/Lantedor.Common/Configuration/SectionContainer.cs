namespace Lantedor.Configuration
{
    /// <summary>Holds a configuration section read by <see cref="GlobalConfigurationManager"/>.</summary>
    public sealed class SectionContainer<T>
    {
        public SectionContainer(T section)
        {
            Section = section;
        }

        public T Section { get; }
    }
}
