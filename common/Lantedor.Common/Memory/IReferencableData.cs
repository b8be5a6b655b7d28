namespace Lantedor.Memory
{
    /// <summary>Data shared by several holders: each takes a reference and releases it; the last release frees it.</summary>
    public interface IReferencableData
    {
        void AddRef();

        void Release();
    }
}
