// Written from its callers in 054.
namespace Lantedor.Epsilon.Common.Interfaces.Contents
{
    public interface IVideoSnapshotContent
    {
    }
}
