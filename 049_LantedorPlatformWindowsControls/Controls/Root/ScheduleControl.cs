// Written from its callers in 054 (the recording schedule dialog): the week grid a schedule is edited in.
using System.Windows.Controls;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;

namespace Lantedor.Platform.Windows.Controls
{
    public class ScheduleControl : Control
    {
        private WeeklyCoverage m_coverage;

        /// <summary>The coverage the grid shows; null when it shows none.</summary>
        public WeeklyCoverage GetCoverage()
        {
            return m_coverage;
        }

        public void SetCoverage(WeeklyCoverage coverage)
        {
            m_coverage = coverage;
        }
    }
}
