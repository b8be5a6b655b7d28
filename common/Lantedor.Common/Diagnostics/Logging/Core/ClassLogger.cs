namespace Lantedor.Diagnostics.Logging.Core
{
    /// <summary>The logger named after a class, which <see cref="GlobalLogManager.GetClassLogger"/> hands out.</summary>
    public sealed class ClassLogger : InstanceLogger
    {
        internal ClassLogger(string name)
            : base(name, null)
        {
        }
    }
}
