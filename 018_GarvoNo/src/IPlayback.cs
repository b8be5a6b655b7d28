/*
 * Contracts for video playback and for describing one recorded sequence. Init is a CCR iterator
 * whose outcome arrives in responseMsg rather than a return value. The other playback members are
 * ordinary synchronous calls returning void or a frame.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;

namespace GarvoNo
{
    public interface IPlayback
    {
        IEnumerator<ITask> Init(string inputName, int fps, string serverAddress, ResponseMsg responseMsg);
        void
        Play();

        void
        Seek(
            DateTime seekTime
        );

        void
        Stop();

        void
        Close();

        IVideoFrame
        GetFrame();
    }

    public interface ISequence
    {
        int InputId { get; }
        DateTime Start { get; }
        DateTime End { get; }
        string DataType { get; }
        int Fps { get; }
        string SourceName { get; }
        bool IsProtected { get; }
    }
}
