using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace Lantedor.Concurrency
{
    /// <summary>A <see cref="SafeIterativeTask"/> over an iterator method of one argument.</summary>
    public class SafeIterativeTask<T> : SafeIterativeTask
    {
        public SafeIterativeTask(T argument, Func<T, IEnumerator<ITask>> iterator) : base(() => iterator(argument))
        {
        }
    }
}
