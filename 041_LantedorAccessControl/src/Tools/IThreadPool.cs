using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Tools
{
    /// <summary>
    /// Polling Actor Model requires the use of threads to work.  Those threads can be provided
    /// by different wrapper and this interface keep them combinable.
    /// </summary>
    public interface IThreadPool
    {
        /// <summary>
        /// Run a given work item once.
        /// </summary>
        /// <param name="work">A given delegate wrapped by a warpping c# Task.</param>
        void QueueWorkItem(Func<Task> work);

        /// <summary>
        /// Run a given work item once.
        /// </summary>
        /// <param name="work">A given delegate.</param>
        void QueueWorkItem(Action work);

        /// <summary>
        /// Raised with each exception that escapes a work item.
        /// </summary>
        event Action<Exception> UnhandledException;
    }

    /// <summary>
    /// When performing tests, if you want to make sure that no interleaving is possible.
    /// You can identity thread pooling to know whether they can be interleaved or not.
    /// </summary>
    public interface IThreadPoolWrappingOtherResource : IThreadPool
    {
        /// <summary>
        /// Some thread pool wrap each other, such as limiting max parallelism.
        /// This method returns the *lowest* "identity". The idea is to climb down lower on the stack until we have something.
        /// </summary>
        object UnderlyingResourceIdentity { get; }
    }
}
