using System.Threading;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// Base class for singleton object. Subclasses need to define default constructor.
    /// Subclasses are advised to override the Dispose function and respect the 
    /// 'IsThisTheSingletonInstance' member.
    /// Singleton class are not thread safe. It means that class deriving from singleton needs to take care of
    /// their own synchronization.
    /// The subclass needs to both inherit from the base class and provide itself as the 
    /// template argument.
    /// For Instance => class SomeSingeltonObject : Singleton&lt;SomeSingeltonObject&gt;
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Lock guarding access to the singleton instance.
        /// </summary>
        protected static readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();


        /// <summary>
        /// Provides access to the singleton instance of this object.
        /// </summary>
        private static T m_instance;
        /// <summary>
        /// Double-checked creation: a read lock serves the common case, and the write lock makes
        /// sure only one thread constructs T.
        /// </summary>
        public static T Instance
        {
            get
            {
                try
                {
                    m_lock.EnterReadLock();
                    if (m_instance != null)
                        return m_instance;

                    // A read lock cannot be upgraded to a write lock, so it has to be released
                    // before the write lock is taken; another thread may create the instance in
                    // that gap, hence the second null check.
                    m_lock.ExitReadLock();
                    try
                    {
                        m_lock.EnterWriteLock();
                        if (m_instance != null)
                            return m_instance;

                        m_instance = new T();
                        return m_instance;
                    }
                    finally
                    {
                        m_lock.ExitWriteLock();
                        // Takes the read lock again so that the outer finally has a read lock to
                        // release on every path.
                        m_lock.EnterReadLock();
                    }
                }
                finally
                {
                    m_lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Tell if the given object is the same as the singleton.
        /// This is useful when an outside object needs to call a subscribed callback.
        /// If the singleton has changed since the subscription, the callback should not be called.
        /// With that function, the caller can check if it's still the same object.
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public static bool IsThisTheSingletonInstance(T ptr)
        {
            using (m_lock.ReadLock())
            {
                // Compares references, so this is true only for the exact object currently held;
                // after ReleaseSingleton it is false for every non-null argument.
                return m_instance == ptr;
            }
        }

        /// <summary>
        /// To be called in the override Dispose function.
        /// </summary>
        protected void ReleaseSingleton()
        {
            using (m_lock.WriteLock())
            {
                // The next Instance access will then construct a fresh T.
                m_instance = null;
            }
        }
    }
}
