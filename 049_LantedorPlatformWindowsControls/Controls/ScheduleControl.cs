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

        // The schedules drawn in the grid by id, each with its name, colour and coverage (039's access rights tab
        // draws a rule's schedule green or red).
        private readonly System.Collections.Generic.Dictionary<int, SelectionSchedule> m_selectionSchedules = new System.Collections.Generic.Dictionary<int, SelectionSchedule>();

        /// <summary>Removes every schedule drawn in the grid.</summary>
        public void ClearSchedules()
        {
            m_selectionSchedules.Clear();
        }

        /// <summary>Adds a schedule to draw under the id, with no coverage yet.</summary>
        public void AddSelectionSchedule(int id, string name, System.Windows.Media.Brush brush)
        {
            m_selectionSchedules[id] = new SelectionSchedule { Name = name, Brush = brush };
        }

        /// <summary>Sets the coverage of the schedule of that id, which must have been added.</summary>
        public void SetCoverage(int id, WeeklyCoverage coverage)
        {
            m_selectionSchedules[id].Coverage = coverage;
        }

        private sealed class SelectionSchedule
        {
            public string Name;
            public System.Windows.Media.Brush Brush;
            public WeeklyCoverage Coverage;
        }
    }
}
