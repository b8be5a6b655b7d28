namespace Lantedor.AccessControl.Extensions
{
    /// <summary>How an extension's connection to its unit ended.</summary>
    public abstract class ExtensionConnectionResult
    {
        public sealed class Connected : ExtensionConnectionResult
        {
        }
    }
}
