// Written from its callers in 039 (the authorized locations page: the coverage of a door's granting rules less that of
// its denying rules).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>The union of coverages, less the times another set covers within a window, when it was made by
    /// <see cref="Substract"/>.</summary>
    public class CoverageSet : CoverageBase
    {
        private readonly List<CoverageBase> m_coverages;
        private CoverageSet m_excluded;
        private DateTime m_windowStart;
        private TimeSpan m_windowLength;

        public CoverageSet(IEnumerable<CoverageBase> coverages)
        {
            m_coverages = coverages.ToList();
        }

        /// <summary>The times this set covers and the other does not, from the start on, for the length given.</summary>
        public CoverageSet Substract(CoverageSet other, DateTime start, TimeSpan length)
        {
            return new CoverageSet(m_coverages) { m_excluded = other, m_windowStart = start, m_windowLength = length };
        }

        public override bool IsTimeCovered(CoverageDateContext context)
        {
            if (m_excluded != null && (context.Date < m_windowStart || context.Date >= m_windowStart + m_windowLength))
                return false;
            return m_coverages.Any(coverage => coverage.IsTimeCovered(context))
                && (m_excluded == null || !m_excluded.IsTimeCovered(context));
        }
    }
}
