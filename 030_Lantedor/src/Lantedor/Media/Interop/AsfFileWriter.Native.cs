// New file (not of the first commit): the members of the partial class AsfFileWriter that its
// callers in AsfFileWriter.cs use and the first commit lacks: the pooled sample allocation through
// the SDK writer and the release of the writer and profile.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Lantedor.Media.Interop
{
    public unsafe partial class AsfFileWriter
    {
        private INSSBuffer* AllocateVideoBuffer(uint sampleSize)
        {
            return AllocateBuffer(sampleSize, m_videoBuffers);
        }

        private INSSBuffer* AllocateAudioBuffer(uint sampleSize)
        {
            return AllocateBuffer(sampleSize, m_audioBuffers);
        }

        /// <summary>
        /// Asks the writer for a new sample buffer (IWMWriter::AllocateSample) and adds it to the
        /// given pool, which from then on owns the reference.
        /// </summary>
        private INSSBuffer* AllocateBuffer(uint sampleSize, List<PooledNSSBuffer> pool)
        {
            IWMWriter* tWriter = m_ppWriter == null ? null : *m_ppWriter;
            if (tWriter == null)
            {
                throw new InvalidOperationException("The internal writer was not created");
            }

            INSSBuffer* tNSSBuffer = null;
            Int32 tHr = IWMWriter.AllocateSample(tWriter, sampleSize, &tNSSBuffer);
            if (tHr < 0 || tNSSBuffer == null)
            {
                m_Logger.TraceDebug("AllocateSample failed for " + sampleSize + " bytes. HRESULT: " + tHr);
                throw new COMException("Unable to allocate a sample of " + sampleSize + " bytes", tHr);
            }

            pool.Add(new PooledNSSBuffer(tNSSBuffer));
            return tNSSBuffer;
        }

        /// <summary>
        /// Releases the profile and the writer and frees the two pointer slots made by the
        /// constructor. A second call does nothing.
        /// </summary>
        private void ReleaseWriter()
        {
            if (m_ppProfile != null)
            {
                if (*m_ppProfile != null)
                {
                    IWMProfile.Release(*m_ppProfile);
                    *m_ppProfile = null;
                }
                Marshal.FreeHGlobal((IntPtr)m_ppProfile);
                m_ppProfile = null;
            }

            if (m_ppWriter != null)
            {
                if (*m_ppWriter != null)
                {
                    IWMWriter.Release(*m_ppWriter);
                    *m_ppWriter = null;
                }
                Marshal.FreeHGlobal((IntPtr)m_ppWriter);
                m_ppWriter = null;
            }
        }
    }
}
