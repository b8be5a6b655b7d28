using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>
    /// Callback invoked with a response message to keep the current session transaction alive.
    /// </summary>
    public delegate void KeepCurrentSessionTransactionAliveDelegate(ResponseMsg responseMsg);

    /// <summary>
    /// Media operations as CCR iterators; each reports its result and errors through the given
    /// ResponseMsg.
    /// </summary>
    public interface IMediaClient : IDisposable
    {
        MediaApiVersion ApiVersion { get; }

        /// <summary>Whether the media service reports streaming (RTP/RTSP) capabilities.</summary>
        bool StreamingSupported { get; }

        /// <summary>Adds what the media service reports to mediaCapabilities; a failed request adds nothing.</summary>
        IEnumerator<ITask> GetServiceCapabilities(RetrievedMediaCapabilities mediaCapabilities);

        IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg);
        IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg);
        IEnumerator<ITask> SetConfig_AudioEncoder(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps);

        IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg);
        IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps);

        IEnumerator<ITask> ChangeCodecs(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps);
        IEnumerator<ITask> StartMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps);
        IEnumerator<ITask> StopMulticastStreaming(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps caps);

        /// <summary>
        /// The resolved URI is returned through the uri wrapper, not by the iterator.
        /// </summary>
        IEnumerator<ITask> GetStreamUri(ResponseMsg responseMsg, string profileToken, string connectionType, ReferenceWrapper<string> uri);

        IEnumerator<ITask> SetSynchronizationPoint(ResponseMsg responseMsg, Command sendCommandParams, EntityCaps streamCaps);

        //ChosenPtzConfToken is output parameter. We'll finally save the new ptz conf token there
        //ptzConfigurationsTokens as well as vsToken are input params. 
        IEnumerator<ITask> AddPtzConfiguration(ResponseMsg responseMsg, ReferenceWrapper<string> chosenPtzConfToken, string vsToken, List<string> ptzConfigurationsTokens, string mediaProfToken);

        IEnumerator<ITask> GetMetadataStreamCaps(ResponseMsg responseMsg);
    }
}
