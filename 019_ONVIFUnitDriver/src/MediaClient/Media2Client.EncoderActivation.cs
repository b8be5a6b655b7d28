/*
 * Configures a device's encoders through the Media2 service as CCR iterator tasks whose outcome is
 * reported in the shared responseMsg rather than by a return value. Audio encoder settings are
 * sent once and, on a fault, capped to the device's options for that token and sent again. Encoder
 * activation rebuilds the video encoder entries of m_capsBuilder: a default template is taken
 * first, the old entries are removed, and each encoder from m_videoState is added back only if at
 * least one of its streams could be built.
 */
using Cameras.Common;
using Cameras.Common.Driver.Common;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;

namespace ONVIFUnitDriver.MediaClient
{
    using System.Collections.Generic;
    using System.Linq;

    using ONVIFCommunicationLayer.ServiceWrappers;

    using OnvifServicesLatest;
    using OnvifServicesLatest.Media2;


    using UnitDriverBase;
    using UnitDriverCommon;

    using ONVIFUnitDriver.MediaClient.Media2Helpers;

    using VideoSourceConfiguration = OnvifServicesLatest.VideoSourceConfiguration;

    /// <summary>
    /// A client for making speicifc Onvif messages to Media2 service.
    /// </summary>
    public partial class Media2Client : IMediaClient
    {
        /// <summary>
        /// Yields CCR tasks; the caller must run it to completion and then check responseMsg, which
        /// holds the last fault or error set here.
        /// </summary>
        private IEnumerator<ITask> SetAudioEncoderConfigOrCapCcr(UnitDriverBase.ResponseMsg responseMsg, OnvifServicesLatest.AudioEncoder2Configuration aec)
        {
            yield return m_mediaClient.SetAudioEncoderConfigurationCcr(new SetAudioEncoderConfiguration
            {
                Configuration = aec
            }).Choice(CcrServiceBase.EmptyHandler, err => SoapFaultHelper.HandleServiceException(responseMsg, err));

            if (!responseMsg.IsOk())
            {
                AudioEncoder2ConfigurationOptions[] aecOpt = null;

                // Clears the first fault so the check below reflects only the options request.
                responseMsg.ResetToOkStatus();
                yield return m_mediaClient.GetAudioEncoderConfigurationOptionsCcr(new GetConfiguration
                {
                    ConfigurationToken = aec.token
                }).Choice(result => aecOpt = result, err => { SoapFaultHelper.HandleServiceException(responseMsg, err); });

                // The options fault stays in responseMsg, so the caller sees the failure.
                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetAudioEncoderConfigOrCap: " + string.Format("Unable to get specific audio encoder configuration options for aec : {0}.", aec.token));
                    yield break;
                }

                if (aecOpt != null)
                {
                    // Adjusts aec against the returned options before it is sent again.
                    OnvifObjectHelpers.CapAecAccordingToAecOptions(aecOpt, aec);
                    yield return m_mediaClient.SetAudioEncoderConfigurationCcr(new SetAudioEncoderConfiguration
                    {
                        Configuration = aec
                    }).Choice(CcrServiceBase.EmptyHandler, err => SoapFaultHelper.HandleServiceException(responseMsg, err));

                    // A second rejection keeps the fault from this retry as the result.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetAudioEncoderConfigOrCap: " + "Unable to set audio encoder configuration with specific audio encoder configuration options.");
                        yield break;
                    }
                }
                else
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, "Media2Client::SetAudioEncoderConfigOrCap: " + string.Format("Unable to get audio encoder configuration options for audio encoder configuration {0}.", aec.token));

                    // No fault was recorded for a null result, so an explicit InvalidParameter
                    // error marks the failure.
                    responseMsg.SetErrorInfo(StatusCode.InvalidParameter, string.Format("Unable to get audio encoder configuration options for audio encoder configuration {0}.", aec.token));
                    yield break;
                }
            }
        }

        /// <summary>
        /// Yields CCR tasks that rebuild the video encoder capability entries; an encoder with no
        /// usable stream is left out, and per-stream failures are cleared rather than returned.
        /// </summary>
        public IEnumerator<ITask> ActivateEncoders(UnitDriverBase.ResponseMsg responseMsg)
        {
            #region Initialize the things that we will need
            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::ActivateEncoders: Entry.");

            // The template must be read before the RemoveAll below, since that call drops the
            // existing video encoder entries it is taken from.
            var ecc = new DefaultEcc(m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder));

            // Returning here skips the removal, so the existing encoder entries stay as they were.
            if (!m_videoState.IsEncoderWithValidStreamPresent())
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "Media2::ActivateEncoders: this unit will not have any streams.");
                yield break;
            }
            // Remove all video encoders in cap builder.
            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.RemoveAll(e => e.Type == EntityType.VideoEncoder);
            #endregion

            foreach (Encoder encoder in m_videoState.GetAllEncoders())
            {
                // Each encoder entry starts from the template's encoder and takes this encoder's
                // own name.
                var newEcc = new EntityCapsConfiguration(ecc.Encoder) { Name = encoder.Name };
                newEcc.SubEntitiesCapsConfiguration.Clear(); //We clear their stream out so we can re-add it again.
                newEcc.Capabilities.UpdateOrAdd(ParameterType.IsInputVideo, true);
                // Serves as both the stream index and the count; it grows only on success, so with
                // three configs where the second fails, streams 0 and 1 are the first and third
                // configs.
                var numStreams = 0;
                // Ordering by key gives a stable stream order.
                foreach (VideoEncoder2Configuration streamConfig in encoder.InitializedStreamConfigurations.OrderBy(item => item.Key).Select(item => item.Value))
                {
                    List<VideoEncoder2ConfigurationOptions> streamOptions = new List<VideoEncoder2ConfigurationOptions>();
                    // Fills streamOptions for this stream config.
                    yield return new UnitDriverBase.SafeIterativeTask(() => EfficientlyGetStreamOptions(responseMsg, encoder, streamConfig, streamOptions));

                    if (responseMsg.IsOk() && streamOptions.Any())
                    {
                        var streams = EccManipulator.BuildStreams(ecc, streamConfig, encoder, streamOptions, numStreams, m_isMulticastSupported, m_isRtspOverTcpSupported);
                        if (streams != null)
                        {
                            encoder.ActivateStream(numStreams, streamConfig);
                            newEcc.SubEntitiesCapsConfiguration.AddRange(streams);
                            numStreams++;
                        }
                    }
                    else
                    {
                        // Resetting keeps one stream's failure from ending activation or reaching
                        // the caller.
                        responseMsg.ResetToOkStatus();
                    }
                }

                // Encoders without any built stream are not added back, so they disappear from the
                // capabilities.
                if (numStreams > 0)
                {
                    DebugTrace.Info("ONVIF", m_unitGuid, string.Format("Media2Client::ActivateEncoders: new encoder {0} activated.", newEcc.Name));
                    newEcc.InternalCapabilities.UpdateOrAdd(ParameterType.VideoSourceToken, encoder.SourceToken);
                    string serializedCaps;
                    // A failed serialization leaves that capability out without failing the
                    // encoder.
                    if (CodecCapabilitiesHelper.SerializeConfig(encoder.CodecConfiguration, out serializedCaps) == ErrorCode.NoError)
                        newEcc.Capabilities.UpdateOrAdd(ParameterType.CurrentCodecCapabilities, serializedCaps);
                    if (CodecCapabilitiesHelper.SerializeCodecCaps(encoder.CodecCapabilities, out serializedCaps) == ErrorCode.NoError)
                        newEcc.Capabilities.UpdateOrAdd(ParameterType.AvailableVideoCodecs, serializedCaps);
                    if (CodecCapabilitiesHelper.SerializeCodecCapsByStream(encoder.CodecCapabilitiesByStream, out serializedCaps) == ErrorCode.NoError)
                        newEcc.Capabilities.UpdateOrAdd(ParameterType.AvailableVideoCodecsByStream, serializedCaps);
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(newEcc);

                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Media2Client::ActivateEncoders: Exit.");
        }
    }
}
