
/*
 * A marker interface with no members for area cardholder tracking.
 */
namespace Lantedor.AccessControl.Domain.Strategies
{
    public interface IAreaCardholderPositionTrackingService
    {
    }
}
