namespace EtwLog
{
    /// <summary>The log that the VertX layer's loggers write to (named "VertX").</summary>
    public sealed class VertXLogger
    {
        public static readonly VertXLogger Log = new VertXLogger("VertX");

        private VertXLogger(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
