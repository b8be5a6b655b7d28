// Written from its callers in 039 (the authorized locations page unites the coverages of a door's rules and takes the
// denying ones away before testing the time asked about).
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>Something that covers times: a schedule's coverage or a set of them.</summary>
    public abstract class CoverageBase
    {
        /// <summary>True when the context's time is covered.</summary>
        public abstract bool IsTimeCovered(CoverageDateContext context);
    }
}
