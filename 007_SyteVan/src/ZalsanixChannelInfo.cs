using System;
using UnitDriverBase;
using System.Collections.Concurrent;
using UnitDriverCommon;

namespace SyteVan
{
    /// <summary>
    /// Information about all channels
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    internal class ZalsanixChannelInfo : IDisposable
    {
        /// <summary>
        /// Public fields set by the owner after construction; the empty constructor leaves them at
        /// null and 0.
        /// </summary>
        public IStreamForwarder m_streamForwarder;
        public int m_nChannelnumber;

        #region Constructors

        public ZalsanixChannelInfo()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Virtual so each channel kind reports its own entity type; the video subclass returns
        /// VideoOutput instead.
        /// </summary>
        public virtual EntityType GetChannelEntityType()
        {
            return EntityType.Camera;
        }

      
        #region IDisposable

        #region Dispose pattern

        /// <summary>
        /// Empty here. Both Dispose paths call it, so an override runs on explicit disposal and on
        /// finalization alike.
        /// </summary>
        protected virtual void UnmanagedDispose()
        {
        }

        /// <summary>
        /// Dispose( bool disposing ) executes in two distinct scenarios.  
        /// If disposing equals true, the method has been called directly 
        /// or indirectly by a user's code. Managed and unmanaged resources 
        /// can be disposed.  
        /// If disposing equals false, the method has been called by the  
        /// runtime from inside the finalizer and you should not reference  
        /// other objects. Only unmanaged resources can be disposed.  
        /// @see http://msdn.microsoft.com/en-us/library/System.IDisposable.aspx 
        /// </summary>
        /// <param name="disposing">True if class is explicitly disposed by code.</param>
        /// <see href="http://www.codeproject.com/Articles/715758/Csharp-Dispose-Pattern-Explained">C# Dispose Pattern Explained (with Examples)</see>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
          [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                UnmanagedDispose();
            else
            {
                UnmanagedDispose();
            }
        }

        #endregion

        /// <summary>
        /// Explicitly disposes of resources (use statement)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Reached only if Dispose(true) does not throw.
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion
    }
}
