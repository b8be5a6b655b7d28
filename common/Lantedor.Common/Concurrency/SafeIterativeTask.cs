using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace Lantedor.Concurrency
{
    /// <summary>
    /// An iterator task that always ends: when its iterator throws, the exception goes to the
    /// causality and the task still completes, so the iterator that yielded it resumes.
    /// </summary>
    public class SafeIterativeTask : IterativeTask
    {
        public SafeIterativeTask(Func<IEnumerator<ITask>> iterator) : base(iterator)
        {
        }

        protected override bool OnIteratorException(Exception e)
        {
            base.OnIteratorException(e);
            return true;
        }
    }
}
