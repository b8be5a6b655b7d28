/*
 * Writes an MP4 from in-memory JPEG frames. Each frame's duration comes from the gap to the next
 * frame, and Mp4Boxes builds the tables and headers. The file is ftyp, then one mdat with all
 * frames in order, then moov.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantedor.Video.IO.MP4
{
    /// <summary>Writes JPEG pictures, with their times, as the one video track of an MP4 file.</summary>
    public static class Mp4File
    {
        public static void Write(string path, IList<KeyValuePair<DateTime, byte[]>> frames, int width, int height)
        {
            if (frames.Count == 0)
                throw new ArgumentException("No frame to write.", nameof(frames));
            var durations = new uint[frames.Count];
            for (int i = 0; i < frames.Count; i++)
            {
                // The last frame lasts as long as the gap before it, or 100 ms when it is alone:
                // frames at 0, 40 and 80 ms each get 40 ms.
                var next = i + 1 < frames.Count ? frames[i + 1].Key : frames[i].Key + (i > 0 ? frames[i].Key - frames[i - 1].Key : TimeSpan.FromMilliseconds(100));
                // Converted to 90 kHz ticks with a minimum of 1: 40 ms gives 3600, and equal or
                // backward times give 1.
                durations[i] = (uint)Math.Max(1, (next - frames[i].Key).TotalSeconds * Mp4Boxes.TimeScale);
            }
            ulong duration = (ulong)durations.Sum(d => (long)d);
            var ftyp = Mp4Boxes.Ftyp("isom", "isom", "mp41");
            // The mdat's 8-byte header plus every frame's bytes, later written as a 32-bit size.
            var mdatSize = 8L + frames.Sum(f => (long)f.Value.Length);
            var sampleSizes = Mp4Boxes.UInt32s(frames.Select(f => (uint)f.Value.Length).ToArray());
            // One entry per frame: a count of 1 and that frame's duration.
            var stts = Mp4Boxes.FullBox("stts", 0, 0, Mp4Boxes.UInt32s((uint)frames.Count), Mp4Boxes.Concat(durations.Select(d => Mp4Boxes.UInt32s(1, d)).ToArray()));
            var stsc = Mp4Boxes.FullBox("stsc", 0, 0, Mp4Boxes.UInt32s(1, 1, (uint)frames.Count, 1));
            // A sample size of 0 means each sample's own size follows the count.
            var stsz = Mp4Boxes.FullBox("stsz", 0, 0, Mp4Boxes.UInt32s(0, (uint)frames.Count), sampleSizes);
            // One chunk holding every sample, right after the mdat header that follows ftyp.
            var stco = Mp4Boxes.FullBox("stco", 0, 0, Mp4Boxes.UInt32s(1, (uint)(ftyp.Length + 8)));
            var stbl = Mp4Boxes.Box("stbl", Mp4Boxes.Stsd(width, height), stts, stsc, stsz, stco);
            var minf = Mp4Boxes.Box("minf", Mp4Boxes.FullBox("vmhd", 0, 1, Mp4Boxes.Zeros(8)), Mp4Boxes.Dinf(), stbl);
            var mdia = Mp4Boxes.Box("mdia", Mp4Boxes.Mdhd(duration), Mp4Boxes.Hdlr(), minf);
            var moov = Mp4Boxes.Box("moov", Mp4Boxes.Mvhd(duration), Mp4Boxes.Box("trak", Mp4Boxes.Tkhd(duration, width, height), mdia));
            using (var file = File.Create(path))
            {
                file.Write(ftyp, 0, ftyp.Length);
                Mp4Boxes.WriteUInt32(file, (uint)mdatSize);
                file.Write(new[] { (byte)'m', (byte)'d', (byte)'a', (byte)'t' }, 0, 4);
                foreach (var frame in frames)
                    file.Write(frame.Value, 0, frame.Value.Length);
                // The moov box goes last; the chunk offset depends only on ftyp's length, so moov
                // never shifts the frames.
                file.Write(moov, 0, moov.Length);
            }
        }
    }
}
