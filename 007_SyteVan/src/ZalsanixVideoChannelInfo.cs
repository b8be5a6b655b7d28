/*
 * Describes one video channel kept by SyteVan in its channel map keyed by int, adding a pointer to
 * an unmanaged TVideo2RTP structure to the base channel data. It reports itself as a video output
 * instead of a camera, and its Dispose override chains to the base dispose pattern.
 */
using SyteVan;
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace SyteVan
{
    /// <summary>
    /// Information about all channels
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    unsafe class ZalsanixVideoChannelInfo : ZalsanixChannelInfo
    {
        /// <summary>
        /// Raw unmanaged pointer; neither dispose branch below reads or clears it.
        /// </summary>
        public TVideo2RTP* m_pH264ToRTP;

        #region Constructors

        public ZalsanixVideoChannelInfo()
        {
        }

        public override EntityType GetChannelEntityType()
        {
            // Overrides the base class's Camera result, so callers classify this channel as a
            // video output.
            return EntityType.VideoOutput;
        }

        #endregion
        #region IDisposable

        #region Dispose pattern

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
          [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
           
            // Both branches call UnmanagedDispose and then base.Dispose with the same disposing
            // flag. The finally blocks make the base cleanup run even if UnmanagedDispose throws.
            if (disposing)
                try
                {
                    //releasing managed resources
                    UnmanagedDispose();
                    
                }
                finally
                {
                    base.Dispose(true);
                }
           
            else
                try
                {
                    // Releasing unmanaged resources, if any
                    UnmanagedDispose();
                } 
                finally
                {
                    base.Dispose(false);
                }
        }
        #endregion
        #endregion
    }
}
