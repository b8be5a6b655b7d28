/*
 * ParseNewPacket steps through a datagram 188 bytes at a time, and ParseTsPacket routes each TS
 * packet by PID. PID 0 goes to ParsePat, which assigns PMT PIDs to slots; a slot's PMT PID goes to
 * ParsePmt, which picks its video PID and payloader; its video PID goes to AddPesBytes, which
 * gathers PES bytes and calls Flush to pass each unit to the payloader. All parsing and every slot
 * change happen under m_lock, which Attach and Dispose also take, while forwarders are connected
 * and closed outside it. A forwarder may be attached before the PAT and PMT arrive, and its video
 * starts once both have been seen.
 */
using System;
using System.Collections.Generic;
using Lantedor.Memory;
using UnitDriverBase;

namespace MPEGTSDepacketizer
{
    /// <summary>
    /// Reads 188-byte MPEG-TS packets, follows the PAT and each program's PMT, rebuilds the PES
    /// packets of the program's first video stream (MPEG-1/2, MPEG-4 part 2 or H.264) and sends
    /// every access unit to the forwarder attached to that program as RTP (RFC 2250, RFC 6416,
    /// RFC 6184). Program n is the n-th program the PAT lists (network entries left out); only
    /// the first numberOfPrograms are followed.
    /// </summary>
    public class MpegTsDepacketizer : IDisposable
    {
        private const int TsPacketSize = 188;
        private const byte SyncByte = 0x47;
        /// <summary>
        /// The PAT is always carried on PID 0.
        /// </summary>
        private const int PatPid = 0;

        private readonly object m_lock = new object();
        /// <summary>
        /// Slot i is the i-th non-network program of the current PAT.
        /// </summary>
        private readonly ProgramSlot[] m_programs;
        private readonly bool m_usePresentationTimestamps;
        /// <summary>
        /// Shared by every slot's payloader and disposed last in Dispose.
        /// </summary>
        private readonly MemoryBufferPool m_bufferPool = new MemoryBufferPool("MpegTsDepacketizer RTP Buffer pool");
        /// <summary>
        /// -1 matches no 5-bit version (0–31), so the first PAT is always parsed.
        /// </summary>
        private int m_patVersion = -1;
        private bool m_disposed;

        /// <param name="numberOfPrograms">How many of the PAT's programs are followed.</param>
        /// <param name="usePresentationTimestamps">true: RTP timestamps are the PES PTS; false:
        /// they are taken from this machine's clock as each access unit completes, for units
        /// whose encoder clock is not to be trusted.</param>
        public MpegTsDepacketizer(int numberOfPrograms, bool usePresentationTimestamps)
        {
            // A numberOfPrograms of 0 follows nothing; a negative value throws when the array is
            // created.
            m_programs = new ProgramSlot[numberOfPrograms];
            for (int i = 0; i < numberOfPrograms; i++)
            {
                m_programs[i] = new ProgramSlot();
            }
            m_usePresentationTimestamps = usePresentationTimestamps;
        }

        /// <summary>
        /// Sends program's video to forwarder from its next access unit on, connecting the
        /// forwarder if needed; the forwarder attached before is closed. No forwarder detaches.
        /// </summary>
        public void Attach(int program, IStreamForwarder forwarder = null)
        {
            // Out-of-range program numbers are ignored without error.
            if (program < 0 || program >= m_programs.Length)
            {
                return;
            }
            IStreamForwarder previous;
            lock (m_lock)
            {
                var slot = m_programs[program];
                previous = slot.Forwarder;
                slot.Forwarder = m_disposed ? null : forwarder;
                // Drops any half-gathered unit. AddPesBytes then ignores packets until the next
                // payload_unit_start, so the new forwarder starts on a whole unit.
                slot.Pes.Reset();
            }
            // Re-attaching the same forwarder does not close it.
            if (previous != null && previous != forwarder && previous.IsConnected())
            {
                previous.Close();
            }
            if (forwarder != null && !m_disposed && !forwarder.IsConnected())
            {
                forwarder.Connect();
            }
        }

        /// <summary>
        /// Parses a datagram of whole TS packets; bytes before a sync byte and a trailing partial
        /// packet are skipped.
        /// </summary>
        public void ParseNewPacket(byte[] buffer)
        {
            if (buffer == null)
            {
                return;
            }
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                int pos = 0;
                // Stops once a whole packet no longer fits. For example, a 400-byte datagram
                // starting with 0x47 parses packets at 0 and 188 and skips the last 24 bytes. A
                // non-sync byte moves the scan forward one byte to resync.
                while (pos + TsPacketSize <= buffer.Length)
                {
                    if (buffer[pos] != SyncByte)
                    {
                        pos++;
                        continue;
                    }
                    ParseTsPacket(buffer, pos);
                    pos += TsPacketSize;
                }
            }
        }

        public void Dispose()
        {
            // Forwarders are gathered under the lock and closed after it is released, so Close
            // never runs while m_lock is held.
            var forwarders = new List<IStreamForwarder>();
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
                foreach (var slot in m_programs)
                {
                    if (slot.Forwarder != null)
                    {
                        forwarders.Add(slot.Forwarder);
                        slot.Forwarder = null;
                    }
                }
            }
            foreach (var forwarder in forwarders)
            {
                if (forwarder.IsConnected())
                {
                    forwarder.Close();
                }
            }
            // Parsing no longer builds packets here because m_disposed is already set.
            m_bufferPool.Dispose();
        }

        private void ParseTsPacket(byte[] buffer, int pos)
        {
            // Example header 47 41 00 30 gives no error, payload start set, PID 0x100, adaptation
            // 3 (field and payload) and continuity 0.
            bool transportError = (buffer[pos + 1] & 0x80) != 0;
            bool payloadUnitStart = (buffer[pos + 1] & 0x40) != 0;
            int pid = ((buffer[pos + 1] & 0x1F) << 8) | buffer[pos + 2];
            int adaptation = (buffer[pos + 3] >> 4) & 0x03;
            int continuity = buffer[pos + 3] & 0x0F;
            // Bit 0 of adaptation_field_control means a payload is present, so adaptation-only
            // packets and those flagged with errors are skipped.
            if (transportError || (adaptation & 0x01) == 0)
            {
                return;
            }
            int payload = pos + 4;
            if ((adaptation & 0x02) != 0)
            {
                // Skips the length byte and that many bytes. For example, a length of 7 puts the
                // payload at pos + 12.
                payload += 1 + buffer[pos + 4];
            }
            int end = pos + TsPacketSize;
            // An adaptation field that fills the packet leaves no payload.
            if (payload >= end)
            {
                return;
            }

            if (pid == PatPid)
            {
                // Only packets that start a section are parsed; continuation packets on PID 0 are
                // dropped.
                if (payloadUnitStart)
                {
                    ParsePat(buffer, payload, end);
                }
                return;
            }
            // Every slot is checked, so a PID shared by several slots is handled for each of them.
            foreach (var slot in m_programs)
            {
                if (pid == slot.PmtPid)
                {
                    if (payloadUnitStart)
                    {
                        ParsePmt(slot, buffer, payload, end);
                    }
                }
                else if (pid == slot.VideoPid && slot.Forwarder != null)
                {
                    AddPesBytes(slot, buffer, payload, end, payloadUnitStart, continuity);
                }
            }
        }

        private void AddPesBytes(ProgramSlot slot, byte[] buffer, int payload, int end, bool payloadUnitStart, int continuity)
        {
            var pes = slot.Pes;
            // A new PES start first flushes whatever the previous unit holds.
            if (payloadUnitStart)
            {
                Flush(slot);
                pes.Start();
            }
            else if (!pes.IsStarted || continuity == pes.Continuity)
            {
                // Nothing to add to before a start; a repeated TS packet carries data already added.
                return;
            }
            else if (continuity != ((pes.Continuity + 1) & 0x0F))
            {
                // A lost TS packet breaks the access unit: it is dropped, not sent damaged.
                pes.Reset();
                return;
            }
            // The packet's continuity is stored for the next packet's check.
            pes.Add(buffer, payload, end - payload, continuity);
            // Lets a unit whose end is known go out without waiting for the next PES start.
            if (pes.IsComplete)
            {
                Flush(slot);
            }
        }

        private void Flush(ProgramSlot slot)
        {
            var pes = slot.Pes;
            int esOffset;
            int esSize;
            long pts;
            if (pes.TryGetElementaryStream(out esOffset, out esSize, out pts) && esSize > 0 && slot.Payloader != null)
            {
                // PTS and RTP video timestamps both run at 90 kHz. The cast keeps the low 32 of
                // the PTS's 33 bits, and a negative pts (none present) falls back to the clock.
                uint timestamp = m_usePresentationTimestamps && pts >= 0
                    ? (uint)pts
                    : PacketForwarder.RtpPacketWriter.ClockTimestamp();
                slot.Payloader.Send(slot.Forwarder, pes.Data, esOffset, esSize, timestamp);
            }
            // Reset runs even when nothing was sent, so a failed or empty unit never carries into
            // the next one.
            pes.Reset();
        }

        private void ParsePat(byte[] buffer, int payload, int end)
        {
            int sectionStart;
            int sectionEnd;
            // 0x00 is the PAT table_id.
            if (!PsiSection.TryLocate(buffer, payload, end, 0x00, out sectionStart, out sectionEnd))
            {
                return;
            }
            // version_number sits in bits 5–1 of section byte 5. A repeated version is skipped,
            // and a changed one reassigns the slots.
            int version = (buffer[sectionStart + 5] >> 1) & 0x1F;
            if (version == m_patVersion)
            {
                return;
            }
            m_patVersion = version;
            int index = 0;
            // Entries start after the 8-byte section header, are 4 bytes each, and stop before the
            // 4-byte CRC or once every slot is filled.
            for (int p = sectionStart + 8; p + 4 <= sectionEnd - 4 && index < m_programs.Length; p += 4)
            {
                int programNumber = (buffer[p] << 8) | buffer[p + 1];
                int pid = ((buffer[p + 2] & 0x1F) << 8) | buffer[p + 3];
                // Program number 0 is the network PID entry; it is skipped without using a slot
                // index.
                if (programNumber == 0)
                {
                    continue;
                }
                var slot = m_programs[index++];
                // An unchanged PMT PID keeps the slot's video setup; a changed one clears the
                // video until its PMT is read.
                if (slot.PmtPid != pid)
                {
                    slot.PmtPid = pid;
                    slot.SetVideo(-1, 0, m_bufferPool);
                }
            }
        }

        private void ParsePmt(ProgramSlot slot, byte[] buffer, int payload, int end)
        {
            int sectionStart;
            int sectionEnd;
            // 0x02 is the PMT table_id.
            if (!PsiSection.TryLocate(buffer, payload, end, 0x02, out sectionStart, out sectionEnd))
            {
                return;
            }
            // program_info_length is 12 bits, and that many bytes of program descriptors are
            // skipped.
            int programInfoLength = ((buffer[sectionStart + 10] & 0x0F) << 8) | buffer[sectionStart + 11];
            // Each elementary stream entry is 5 bytes plus its ES_info_length, and the last 4
            // section bytes are the CRC.
            for (int p = sectionStart + 12 + programInfoLength; p + 5 <= sectionEnd - 4;)
            {
                byte streamType = buffer[p];
                int pid = ((buffer[p + 1] & 0x1F) << 8) | buffer[p + 2];
                int infoLength = ((buffer[p + 3] & 0x0F) << 8) | buffer[p + 4];
                if (ElementaryStreamPayloader.IsSupported(streamType))
                {
                    // The video is set only on a change, so a repeated PMT does not reset a unit
                    // being gathered.
                    if (pid != slot.VideoPid || streamType != slot.StreamType)
                    {
                        slot.SetVideo(pid, streamType, m_bufferPool);
                    }
                    // The first supported stream in the PMT wins, and later ones are never looked
                    // at.
                    return;
                }
                p += 5 + infoLength;
            }
        }

        private class ProgramSlot
        {
            /// <summary>
            /// -1 never equals a real PID (0–8191), so an unset slot matches no packet.
            /// </summary>
            public int PmtPid = -1;
            public int VideoPid = -1;
            public byte StreamType;
            public IStreamForwarder Forwarder;
            public ElementaryStreamPayloader Payloader;
            public readonly PesAssembler Pes = new PesAssembler();

            public void SetVideo(int pid, byte streamType, IBufferPool bufferPool)
            {
                VideoPid = pid;
                StreamType = streamType;
                // A negative pid leaves no payloader, and Flush then sends nothing.
                Payloader = pid < 0 ? null : ElementaryStreamPayloader.Create(streamType, bufferPool);
                Pes.Reset();
            }
        }
    }
}
