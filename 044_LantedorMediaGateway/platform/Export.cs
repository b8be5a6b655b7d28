// The export helpers that only the Media Gateway calls, written from its calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Media.Export
{
    /// <summary>
    /// Turns the progress of the steps of a job (each reporting 0 to 100) into the progress of the
    /// whole job: each step has a weight, and the current step's progress fills its share.
    /// </summary>
    public class StatisticsAggregator
    {
        private double[] m_weights = new double[0];
        private int m_current = -1;
        private bool m_completed;

        public void Initialize(IEnumerable<double> stepWeights)
        {
            m_weights = stepWeights.ToArray();
            m_current = -1;
            m_completed = false;
        }

        public void MoveToNextRange()
        {
            if (m_current < m_weights.Length - 1)
                m_current++;
        }

        public void Complete()
        {
            m_completed = true;
        }

        /// <summary>The job's progress in percent when the current step is at <paramref name="stepProgress"/> percent.</summary>
        public double NormalizeProgress(double stepProgress)
        {
            var total = m_weights.Sum();
            if (total <= 0 || m_completed)
                return 100;
            if (m_current < 0)
                return 0;
            var done = m_weights.Take(m_current).Sum();
            var step = Math.Max(0, Math.Min(100, stepProgress)) / 100 * m_weights[m_current];
            return (done + step) * 100 / total;
        }
    }
}
