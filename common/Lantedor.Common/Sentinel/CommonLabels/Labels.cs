// Resource numbers of the platform's common labels, known by name as 039's door pages name them. The numbers
// behind the names are not in the checkout: only the names the code uses are declared, and no text is written.
namespace Lantedor.Sentinel.CommonLabels
{
    /// <summary>Resource numbers of the common labels.</summary>
    public enum Labels
    {
        Both,
        BuzzerOff,
        BuzzerOn,
        EntityExtensionTypeVertX,
        General,
        IgnoreRexAfterDoorCloseDelay,
        IgnoreRexAfterDoorCloseDelayVertx,
        IgnoreRexOverTheGrantedAccessDelay,
        IgnoreRexOverTheGrantedAccessDelayVertx,
        SideA,
        SideB,
    }
}
