/*
 * Extends the ONVIF Media1 client so that H.264 video streams get a constant-bit-rate capability
 * and bit-rate settings, using two callbacks supplied at construction. After the base capability
 * discovery, every H.264 stream under the video encoder is marked as supporting constant bit rate,
 * and the read callback runs with a zero-based index that counts only H.264 streams. After the
 * base video stream configuration succeeds, the write callback applies bit-rate settings to the
 * targeted stream's caps. Both methods are CCR iterators, so each yielded step finishes before the
 * next one runs.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFUnitDriver.MediaClient;
using OnvifServicesLatest;
using System;
using System.Linq;
using CanonUnitDriver;
using UnitDriverBase;
using UnitDriverCommon;

namespace CanonUnitDriver.MediaClient
{
    public class CanonMedia1Client : Media1Client
    {
        /// <summary>
        /// Run by SetConfig_VideoStream after the base configuration step has succeeded.
        /// </summary>
        private readonly ApplyBitRateControlConfig m_applyBitRateControlConfig;
        /// <summary>
        /// Run once per H.264 stream during capability discovery.
        /// </summary>
        private readonly GetBitRateControlConfig m_getBitRateControlConfig;

        public delegate IEnumerator<ITask> ApplyBitRateControlConfig(ResponseMsg responseMsg,
            SetConfigParams setConfigParams, EntityCaps caps);

        public delegate IEnumerator<ITask> GetBitRateControlConfig(ResponseMsg responseMsg,
            EntityCapsConfiguration caps, int streamNumber);

        /// <summary>
        /// Both constructors store the callbacks as given, without a null check, and differ only in
        /// how media capabilities reach the base.
        /// </summary>
        public CanonMedia1Client(Guid unitGuid, EntityCapsBuilder capsBuilder, DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams, MediaCapabilities mediaCapabilities, KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive,
            ApplyBitRateControlConfig applyBitRateControlConfig, GetBitRateControlConfig getBitRateControlConfig)
            : base(unitGuid, capsBuilder, dispatcherQueue, connectParams, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_applyBitRateControlConfig = applyBitRateControlConfig;
            m_getBitRateControlConfig = getBitRateControlConfig;
        }

        public CanonMedia1Client(Guid unitGuid, EntityCapsBuilder capsBuilder, DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams, string XAddr, OnvifServicesLatest.Media.Capabilities mediaCapabilities, KeepCurrentSessionTransactionAliveDelegate keepCurrentSessionTransactionAlive,
            ApplyBitRateControlConfig applyBitRateControlConfig, GetBitRateControlConfig getBitRateControlConfig)
            : base(unitGuid, capsBuilder, dispatcherQueue, connectParams, XAddr, mediaCapabilities, keepCurrentSessionTransactionAlive)
        {
            m_applyBitRateControlConfig = applyBitRateControlConfig;
            m_getBitRateControlConfig = getBitRateControlConfig;
        }

        public override IEnumerator<ITask> GetVideoStreamSpecificCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "CanonMedia1Client::GetVideoStreamSpecificCaps: Entry.");
            // The base call runs first so that the caps tree already holds the streams and their
            // codec values when they are inspected below.
            yield return new SafeIterativeTask(() => base.GetVideoStreamSpecificCaps(responseMsg));

            var streamCapsList = GetStreamList();
            if (streamCapsList != null && streamCapsList.Any())
            {
                // Only H.264 streams advance this index: for streams [H264, MJPEG, H264], the
                // callback gets 0 for the first stream and 1 for the third.
                var h264StreamNumber = 0;
                foreach (var streamCaps in streamCapsList)
                {
                    ParamValuePair paramValuePair;
                    // The codec match ignores case, and a stream without a codec entry is skipped.
                    if (streamCaps.Capabilities.TryGetValue(ParameterType.VideoInput_Stream_Codec, out paramValuePair) &&
                        paramValuePair.Value.ToLower() == "h264")
                    {//Support for bit rate configuation is determined at the camera level, not the stream level.
                        // The flag is set before the read callback runs, whatever that callback
                        // later finds.
                        streamCaps.Capabilities.UpdateOrAdd(ParameterType.Stream_UseConstantBitRate, true);

                        yield return new SafeIterativeTask(() => m_getBitRateControlConfig(responseMsg, streamCaps, h264StreamNumber));
                        // The increment comes after the yield, so the callback sees the index of
                        // the stream it was called for.
                        h264StreamNumber++;
                    }
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "CanonMedia1Client::GetVideoStreamSpecificCaps: Exit.");
        }

        public override IEnumerator<ITask> SetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "CanonMedia1Client::SetConfig_VideoStream: Entry.");
            yield return new SafeIterativeTask(() => base.SetConfig_VideoStream(responseMsg, setConfigParams, caps));

            var currentEntityCaps = caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            // Bit-rate settings are applied only when the GUID resolves to a VideoStream and the
            // base step left the response OK.
            if(currentEntityCaps == null || currentEntityCaps.Type != EntityType.VideoStream || !responseMsg.IsOk())
            {
                DebugTrace.Warning("Canon",  m_unitGuid, "CanonMedia1Client::SetConfig_VideoStream: Trying to set VideoStream configuration but unable to get entity caps.");
                //If caps are null someone didn't communicate properly. This will result in ResponseMsg being returned
                //with the status code 'Initializing'. Log the error and override with a more descriptive error message.
                //Currently not handling setter commands for 'CommonImage' type which doesn't have it's own caps.
                if(responseMsg.IsOk())
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Canon driver trying to set VideoStream configuration but unable to get entity caps.");
                }
                yield break; 
            }
                
            DebugTrace.Info("ONVIF", m_unitGuid, "CanonMedia1Client::SetConfig_VideoStream: Setting config for " + currentEntityCaps.Name + ".");
            // The callback gets the target stream's own caps, not the whole caps tree passed in.
            yield return new SafeIterativeTask(() => m_applyBitRateControlConfig(responseMsg, setConfigParams, currentEntityCaps));

            DebugTrace.Info("ONVIF", m_unitGuid, "CanonMedia1Client::SetConfig_VideoStream: Exit.");            
        }

        private List<EntityCapsConfiguration> GetStreamList()
        {
            // Returns null when there is no video encoder entry, and GetVideoStreamSpecificCaps
            // treats that as having no streams.
            var subEntityCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            return subEntityCaps == null ? null : subEntityCaps.SubEntitiesCapsConfiguration.Where(item => item.Type == EntityType.VideoStream).ToList();
        }
    }
}
