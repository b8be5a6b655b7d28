// Written from its callers in 054 (the video permission granting details).
namespace Lantedor.Media.Sharing
{
    public enum ShareOperationResultCode
    {
    }
}
