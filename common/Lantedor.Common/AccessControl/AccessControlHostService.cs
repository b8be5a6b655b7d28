
namespace Lantedor.AccessControl
{
    /// <summary>The service through which every door and unit command of the role goes.</summary>
    public class AccessControlHostService
    {
    }
}
