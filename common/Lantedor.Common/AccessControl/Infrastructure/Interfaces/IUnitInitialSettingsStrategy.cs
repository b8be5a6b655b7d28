
/*
 * A marker interface with no members for unit initial settings.
 */
namespace Lantedor.AccessControl.Infrastructure.Interfaces
{
    public interface IUnitInitialSettingsStrategy
    {
    }
}
