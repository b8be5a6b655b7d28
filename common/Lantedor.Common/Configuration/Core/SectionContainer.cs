namespace Lantedor.Configuration.Core
{
    /// <summary>Holds a configuration section read once for the process.</summary>
    public sealed class SectionContainer<T>
    {
        public SectionContainer(T section)
        {
            Section = section;
        }

        public T Section { get; private set; }
    }
}
