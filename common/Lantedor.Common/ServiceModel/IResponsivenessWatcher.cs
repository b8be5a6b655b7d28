namespace Lantedor.ServiceModel
{
    /// <summary>Named watches that must be kept alive within their timeout.</summary>
    public interface IResponsivenessWatcher
    {
        void AddWatch(string name, int timeoutMs);
        void RemoveWatch(string name);
        void KeepAlive(string name);
    }
}
