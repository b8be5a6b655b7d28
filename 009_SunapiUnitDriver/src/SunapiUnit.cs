/*
 * Drives one Sunapi unit over HTTP. GetCapabilities fetches the unit's attributes and cgis
 * description pages, parses each into an XML explorer, creates one SunapiChannel per reported
 * channel, then runs a fixed chain of capability steps that fill m_capsBuilder and finally build
 * m_Caps. Each step is a CCR iterator yielded through SafeIterativeTask, and all steps share one
 * ResponseMsg; the chain stops at the first step that leaves it not OK. Entity commands look up
 * the target in Caps, read its internal channel number and forward to that entry of m_channels.
 * Ping, reboot and pin settings go straight to the page retriever.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Microsoft.Ccr.Core;
using SunapiCommon;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiUnitDriver
{
    // Represents an actual Sunapi unit.
    // Contains all the channels of that unit.
    internal class SunapiUnit : AbstractUnit
    {
        /// <summary>
        /// Tag passed as the first argument of every DebugTrace call here, and as the driver name
        /// to each SunapiUnitInfo built in CreateChannel and GetEventCaps.
        /// </summary>
        protected const string UnitDriverName = "Sunapi";

        //fields
        protected readonly SunapiHttpPageRetriever m_httpPageRetriever;

        /// <summary>
        /// Holds one entry per channel, indexed from zero. Command handlers use an entity's
        /// Internal_ChannelNumber directly as the index. It stays null until GetCapabilities has
        /// parsed both pages and read MaxChannel.
        /// </summary>
        protected List<SunapiChannel> m_channels;
        /// <summary>
        /// Parsed attributes page. It is set and used only during GetCapabilities and is cleared
        /// once m_Caps is built, so the caps helpers that read it find it set only while that
        /// sequence runs.
        /// </summary>
        protected SunapiXmlExplorer m_attributes;
        /// <summary>
        /// Parsed cgis page, with the same lifetime as m_attributes. It is passed to the channels'
        /// capability steps and to the event client in GetEventCaps.
        /// </summary>
        protected SunapiXmlExplorer m_cgis;

        /// <summary>
        /// Sunapi event client for the unit.
        /// </summary>
        protected SunapiEventClient m_eventClient;

        /// <summary>
        /// Sunapi event manager of the driver.
        /// </summary>
        protected SunapiEventManager m_eventManager;

        /// <summary>
        /// Lets the event manager removal run only once, even if Dispose is called repeatedly. The
        /// base Dispose is still called every time.
        /// </summary>
        private bool m_disposed;

        //methods

        // Constructor
        public SunapiUnit(
            ConnectParams connectParams,
            IUnitDriverCallbacks driver,
            DispatcherQueue dispatcherQueue,
            SunapiEventManager eventManager,
            SunapiHttpPageRetriever pageRetriever = null)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_eventManager = eventManager;
            // When no retriever is passed, the unit creates its own. Either way this one instance
            // is later shared with every channel.
            m_httpPageRetriever = pageRetriever ?? new SunapiHttpPageRetriever();
        }

        protected override void Dispose(bool disposing)
        {
            // The removal is keyed by m_unitGuid, the same unit the event client was created for
            // in GetEventCaps. It runs before the base class disposes the rest.
            if (!m_disposed)
            {
                if (m_eventManager != null)
                {
                    m_eventManager.Remove(m_unitGuid);
                }

                m_disposed = true;
            }

            base.Dispose(disposing);
        }

        // Defines how to get the capabilities of each unit's channels
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetCapabilities: Entry.");

            // First request: the attributes page. Success is judged afterwards from responseMsg.
            // The page body is read from internalResponseMsg under SunapiMsgParam.Attributes.
            SunapiAttributesRequestMsg requestMsg = new SunapiAttributesRequestMsg(m_connectParams, "attributes");
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                    internalResponseMsg));

            // On failure m_attributes is left as it was, and the code still sends the cgis
            // request. The null check on both explorers further down then keeps channels from
            // being built, and the m_channels check reports the failure.
            if (responseMsg.IsOk())
            {
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetCapabilities: Parsing attributes.cgi/attributes file...");
                // Build returns null when the body can't be parsed. That is reported as a
                // connection failure and ends GetCapabilities at once.
                m_attributes = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
                if (m_attributes == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Failed to parse attributes page.");
                    yield break;
                }
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetCapabilities: Parsing attributes.cgi/attributes file completed.");
            }

            // The variables are reassigned rather than redeclared. The lambda reads them when the
            // task runs, which happens at this yield, so it sends the cgis request.
            requestMsg = new SunapiAttributesRequestMsg(m_connectParams, "cgis");
            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                    internalResponseMsg));

            if (responseMsg.IsOk())
            {
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetCapabilities: Parsing attributes.cgi/cgis file...");

                // The cgis body is read from the same Attributes parameter key as the attributes
                // page. A parse failure ends the call just like the first page.
                m_cgis = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
                if (m_cgis == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Failed to parse attributes page.");
                    yield break;
                }
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetCapabilities: Parsing attributes.cgi/cgis file completed.");
            }

            // Channels are built only when both pages parsed. Otherwise m_channels stays null and
            // the check after this block fails the whole call.
            if (m_attributes != null && m_cgis != null)
            {
                int maxNbChannels = 0;
                // MaxChannel in the System/Limit category gives the channel count. For example, a
                // value of 4 creates channels 0, 1, 2 and 3. An unreadable value fails the call
                // before any channel exists.
                if (!m_attributes.GetAttributeValue("./group[@name='System']/category[@name='Limit']/attribute[@name='MaxChannel']", out maxNbChannels))
                {
                    DebugTrace.Error(
                        UnitDriverName,
                        m_unitGuid,
                        "SunapiUnit::GetCaps: Couldn't parse maximum number of channels.");
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Couldn't get number of channels supported by unit.");
                    yield break;
                }

                // The capacity is only a hint. The list grows as channels are added one at a time
                // below.
                m_channels = new List<SunapiChannel>(maxNbChannels);

                for (int i = 0; i < maxNbChannels; i++)
                {
                    // Each channel reads its current profiles from the attributes page. It is
                    // added even when that read fails, and then the loop stops, so m_channels can
                    // hold fewer entries than MaxChannel.
                    SunapiChannel channel = CreateChannel(i);
                    yield return new SafeIterativeTask(
                        () => channel.GetCurrentProfiles(responseMsg, m_attributes)
                    );

                    m_channels.Add(channel);

                    if (!responseMsg.IsOk())
                    {
                        yield break;
                    }
                }
            }

            // Fails when no channels were built or when none has a valid profile; one channel with
            // a valid profile is enough to continue. With MaxChannel 0 the list is empty, All
            // returns true, and the call fails here too.
            if (m_channels == null || m_channels.All(ch => !ch.IsAnyProfileValid()))
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "There was no valid channel created for the device.");
                yield break;
            }

            // From here each capability step runs in a fixed order. Any step that leaves
            // responseMsg not OK ends the sequence before m_Caps is built. Every step adds to
            // m_capsBuilder, which is turned into m_Caps at the end.
            yield return new SafeIterativeTask(
                () => GetGeneralCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            yield return new SafeIterativeTask(
                () => GetVideoEncoderCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Runs on the shared responseMsg between the video encoder and video decoder steps. A
            // second call follows the audio decoder step.
            KeepCurrentSessionTransactionAlive(responseMsg);

            yield return new SafeIterativeTask(
                () => GetVideoDecoderCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            yield return new SafeIterativeTask(
                () => GetAudioEncoderCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            yield return new SafeIterativeTask(
                () => GetAudioDecoderCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            KeepCurrentSessionTransactionAlive(responseMsg);

            // PTZ caps are read after the media steps. GetPtzCaps removes the default PtzMotor
            // configuration from the builder once the channels have used it.
            yield return new SafeIterativeTask(
                () => GetPtzCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Adds one sub-entity configuration per input and output pin. The pin numbers set here
            // are what DoSetConfig_InputPin and DoSetConfig_OutputPin later send.
            yield return new SafeIterativeTask(
                () => GetIOCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            yield return new SafeIterativeTask(
                () => GetSerialCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Reads per-channel edge playback support and, from the first qualifying channel, sets
            // unit-wide playback parameters on the builder.
            yield return new SafeIterativeTask(
                () => GetEdgePlaybackCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Creates the event client. It must run before DoSendCommand_UnitReady, which hands
            // the finished caps to that client and starts its stream.
            yield return new SafeIterativeTask(
                () => GetEventCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            yield return new SafeIterativeTask(
                () => GetDriverSpecificCaps(responseMsg)
            );

            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Builds the final caps from everything the steps added to m_capsBuilder, using the
            // DefinedByDriver GUID scheme. Until this runs, Caps-based command handlers have
            // nothing to look up.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid, EntityCapsBuilder.GuidScheme.DefinedByDriver, m_connectParams);

            // Both parsed pages are dropped once caps are built. None of the command handlers
            // below read them.
            m_attributes = null;
            m_cgis = null;

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetCapabilities: Exit.");
        }

        /// <summary>
        /// Virtual, so a derived unit can return its own SunapiChannel subclass. Each channel gets
        /// a new SunapiUnitInfo built from the unit's connection parameters, GUID and shared caps
        /// builder, plus the shared page retriever.
        /// </summary>
        protected virtual SunapiChannel CreateChannel(int channelNumber)
        {
            SunapiUnitInfo unitInfo = new SunapiUnitInfo(m_connectParams, UnitDriverName, m_unitGuid, m_capsBuilder);
            return new SunapiChannel(m_driverCallbacks, m_dispatcherQueue, unitInfo, channelNumber, m_httpPageRetriever);
        }

        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoPostGetCapabilitiesSetup: Enter.");

            // A failed GetCapabilities leaves responseMsg in error. In that case no audio settings
            // are sent and the method returns at once.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoPostGetCapabilitiesSetup: Exit because GetCapabilities failed.");

                yield break;
            }

            // One SetConfigParams is reused for every audio entity. Volume and Mute are both set
            // to 1, and only EntityGuid changes from one pass of the loop to the next.
            SetConfigParams setConfigParams = new SetConfigParams();
            setConfigParams.Params.UpdateOrAdd(ParameterType.AudioOutput_Volume, 1);
            setConfigParams.Params.UpdateOrAdd(ParameterType.Mute, 1);

            // Joins audio encoder and audio decoder sub-entities into one sequence. The empty list
            // at the front only seeds the concatenation.
            var entities = Enumerable.Concat(
                Enumerable.Concat(
                    new List<EntityCaps>(),
                    Caps.GetSubEntityCapsList(EntityType.AudioEncoder)),
                Caps.GetSubEntityCapsList(EntityType.AudioDecoder));

            foreach (var audioEntity in entities)
            {
                // Sets Volume and Mute, which are available at the Audio Output level (not Decoder)
                int channelNb = 0;
                setConfigParams.EntityGuid = audioEntity.Guid;
                // The internal channel number (set by the channel on its entities) is also the
                // index into m_channels.
                if (audioEntity.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p)
                    && p.TryGetIntValue(ref channelNb))
                {
                    // The channel applies volume and mute to this entity through the shared
                    // responseMsg. The loop moves on to the next request whatever that result was.
                    yield return new SafeIterativeTask(
                        () => m_channels[channelNb].DoSetConfig(responseMsg, setConfigParams, audioEntity));

                    // When the entity also carries a profile number, an audio output update names
                    // the channel and that profile. For example, channel 0 and profile 2 put
                    // Channel 0 and Profile 2 in the value list.
                    if (audioEntity.InternalParams.TryGetValue(ParameterType.Internal_ProfileNumber, out p))
                    {
                        SunapiValuePairList valuePairList = new SunapiValuePairList();
                        valuePairList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, channelNb));
                        valuePairList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Profile, p.Value));
                        SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.Media, SunapiMsgSubmenu.AudioOutput, SunapiMsgAction.Update, valuePairList);
                        SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
                        yield return new SafeIterativeTask(
                            () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                                internalResponseMsg));
                    }
                }
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoPostGetCapabilitiesSetup: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_UnitReady: Enter.");

            // No client exists when GetEventCaps ran without an event manager. In that case the
            // unit-ready command does nothing.
            if (m_eventClient != null)
            {
                // Caps is assigned before the stream starts, so the client has the final entity
                // list when events begin to arrive.
                m_eventClient.EntityCaps = Caps;
                m_eventClient.StartEventStream();
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_UnitReady: Exit.");

            yield break;
        }

        // Handles requests to obtain video stream URL
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_GetStreamUri: Enter.");

            // An unknown GUID is traced and ends the call with responseMsg untouched.
            EntityCaps config = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (config == null)
            {
                DebugTrace.Error(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSetConfig: Received an unknown entity guid. Cannot SetConfig on it.");

                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSendCommand_GetStreamUri: Exit.");

                yield break;
            }

            // The entity's Internal_ChannelNumber picks the channel, and the channel receives the
            // entity caps along with the command. Without a readable number, nothing is done and
            // responseMsg is unchanged.
            int channelNumber = 0;
            if (config.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p)
                && p.TryGetIntValue(ref channelNumber))
            {
                yield return new SafeIterativeTask(
                    () => m_channels[channelNumber].DoSendCommand_GetStreamUri(responseMsg, sendCommandParams, config)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_GetStreamUri: Exit.");
        }

        // Handles ping commands
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Ping: Enter.");

            // Ping reads the same device info page that GetGeneralCaps used to store the unit's
            // MAC address in caps. The two values are then compared.
            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.System, SunapiMsgSubmenu.DeviceInfo, SunapiMsgAction.View, null);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg)
            );

            if (responseMsg.IsOk())
            {
                string macAddress = internalResponseMsg.Params.GetValue(SunapiMsgParam.MacAddress);
                if (!string.IsNullOrEmpty(macAddress))
                {
                    // A match needs a stored MAC equal to the page's value under string Equals, so
                    // letter case must match too. A missing stored MAC is reported the same way as
                    // a different one: as an unrecognized unit.
                    if (m_Caps.Params.TryGetValue(ParameterType.MacAddress, out ParamValuePair p)
                        && p.Value.Equals(macAddress))
                    {
                        DebugTrace.Info(
                            UnitDriverName,
                            m_unitGuid,
                            "SunapiUnit::DoSendCommand_Ping: Ping successful.");
                    }
                    else
                    {
                        DebugTrace.Warning(
                            UnitDriverName,
                            m_unitGuid,
                            "SunapiUnit::DoSendCommand_Ping: MAC address received is different from current unit.");

                        // Received mac address is different from expected
                        responseMsg.SetErrorInfo(StatusCode.UnrecognizedUnit, "MAC address received differs from current.");
                    }
                }
                else
                {
                    DebugTrace.Error(
                        UnitDriverName,
                        m_unitGuid,
                        "SunapiUnit::DoSendCommand_Ping: Webpage does not contain MAC address. Can't validate unit.");

                    // A reply without a MAC address can't confirm the unit's identity, so it is
                    // treated as a connection failure rather than a mismatch.
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Could not retrieve MAC address from webpage.");
                }
            }
            else
            {
                // Only traced here. responseMsg is left as the retriever set it.
                DebugTrace.Error(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSendCommand_Ping: Failed to query unit's webpage.");
            }


            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Ping: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Ptz: Enter.");

            // Unknown GUIDs, and entities without a readable channel number, are skipped without
            // an error; responseMsg stays as it was.
            EntityCaps config = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            int channelNumber = 0;
            if (config != null && config.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p)
                && p.TryGetIntValue(ref channelNumber))
            {
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSendCommand_Ptz: Channel : " + channelNumber);

                // The channel executes the PTZ command itself from the command parameters.
                yield return new SafeIterativeTask(
                    () => m_channels[channelNumber].ExecutePtzCommand(responseMsg, sendCommandParams)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Ptz: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_GetPosition(
            ResponseMsg responseMsg,
            Command sendCommandParams,
            PtzNormalizedCoordinates coordinatesXml)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_GetPosition: Enter.");

            // Same lookup as the PTZ command. The channel fills coordinatesXml through
            // ExecuteGetPosition.
            EntityCaps config = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            int channelNumber = 0;
            if (config != null && config.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p)
                && p.TryGetIntValue(ref channelNumber))
            {
                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSendCommand_GetPosition: Channel : " + channelNumber);

                yield return new SafeIterativeTask(
                    () => m_channels[channelNumber].ExecuteGetPosition(responseMsg, sendCommandParams, coordinatesXml)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_GetPosition: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Reboot: Enter.");

            // A single power request with Mode set to Restart. The outcome is only traced, and
            // responseMsg carries any error back to the caller.
            SunapiValuePairList valuePairList = new SunapiValuePairList();
            valuePairList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Mode, "Restart"));
            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.System, SunapiMsgSubmenu.Power, SunapiMsgAction.Set, valuePairList);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                    internalResponseMsg));

            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::DoSendCommand_Reboot: Failed to query unit's webpage.");
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_Reboot: Exit.");
        }

        public override IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSendCommand_UnitPlayback: Enter.");

            // Caps is null until GetCapabilities completes. Until then the command is dropped
            // without setting an error.
            if (Caps == null)
            {
                yield break;
            }

            ParamValuePair p;
            // The command's EntityGuid is tried first. If it has no match, the EntityGuids
            // parameter is tried instead; its whole value must parse as one GUID.
            EntityCaps subEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (subEntityCaps == null)
            {
                if (sendCommandParams.Params.TryGetValue(ParameterType.EntityGuids, out p)
                        && Guid.TryParse(p.Value, out Guid guid))
                {
                    subEntityCaps = Caps.GetSubEntityCapsFromGuid(guid);
                }

                if (subEntityCaps == null)
                {
                    DebugTrace.Error(
                        UnitDriverName,
                        m_unitGuid,
                        "SunapiUnit::DoSendCommand_UnitPlayback: Entity not found.");
                    yield break;
                }
            }

            // The channel number must parse as an invariant-culture integer from 0 to
            // m_channels.Count - 1. For example, with 2 channels only 0 and 1 are forwarded;
            // anything else ends quietly.
            if (subEntityCaps.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out p)
                    && int.TryParse(p.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int channelNb)
                    && channelNb >= 0 && channelNb < m_channels.Count)
            {
                yield return new SafeIterativeTask(
                    () => m_channels[channelNb].DoSendCommand_UnitPlayback(responseMsg, sendCommandParams));
            }

            DebugTrace.Info(
                   UnitDriverName,
                   m_unitGuid,
                   "SunapiUnit::DoSendCommand_UnitPlayback: Exit.");
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSetConfig: Enter.");

            // The unit's own GUID resolves to Caps itself; any other GUID is searched among the
            // sub-entities.
            EntityCaps caps = Caps.Guid.Equals(setConfigParams.EntityGuid) ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if (caps != null)
            {
                // Pins are handled at unit level by pin number. Media and PTZ entities are
                // forwarded to their channel by channel number. Other types are accepted and
                // ignored.
                switch (caps.Type)
                {
                    case EntityType.InputPin:
                        yield return new SafeIterativeTask(
                            () => DoSetConfig_InputPin(responseMsg, setConfigParams, caps));
                        break;

                    case EntityType.OutputPin:
                        yield return new SafeIterativeTask(
                            () => DoSetConfig_OutputPin(responseMsg, setConfigParams, caps));
                        break;

                    case EntityType.VideoEncoder:
                    case EntityType.VideoDecoder:
                    case EntityType.PtzMotor:
                    case EntityType.AudioEncoder:
                    case EntityType.AudioDecoder:
                    case EntityType.AudioOutput:
                        int channelNumber = 0;
                        if (caps.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber, out ParamValuePair p)
                            && p.TryGetIntValue(ref channelNumber))
                        {
                            yield return new SafeIterativeTask(
                                () => m_channels[channelNumber].DoSetConfig(responseMsg, setConfigParams, caps));
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // An unknown GUID is only traced, and responseMsg keeps its status.
                DebugTrace.Error(
                        UnitDriverName,
                        m_unitGuid,
                        string.Format("SunapiUnit::DoSetConfig: Received an unknown entity guid '{0}'. Cannot SetConfig on it.", setConfigParams.EntityGuid));
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::DoSetConfig: Exit.");
        }

        /// <summary>
        /// Sets an alarm input's state. It needs both the entity's PinNumber and an IoTriggerState
        /// in the request; without either, nothing is sent.
        /// </summary>
        protected virtual IEnumerator<ITask> DoSetConfig_InputPin(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            if (caps.InternalParams.TryGetValue(ParameterType.PinNumber, out ParamValuePair p)
                    && int.TryParse(p.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx)
                    && setConfigParams.Params.TryGetValue(ParameterType.IoTriggerState, out p))
            {
                SunapiCgiRequestMsg requestMsg;
                SunapiHttpResponseMsg internalResponseMsg;

                SunapiValuePairList valuePairList = new SunapiValuePairList();
                // Only the exact value normally_open maps to NormallyOpen. Any other value,
                // including unknown ones, becomes NormallyClose.
                string formatString = (p.Value == "normally_open") ? "NormallyOpen" : "NormallyClose";
                // The pin number given by GetInputOutputPinCaps, which starts at 1, is passed as a
                // string together with the state.
                valuePairList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.AlarmInputState, formatString, idx.ToString()));
                requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.AlarmInput, SunapiMsgAction.Update, valuePairList);
                internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(
                    () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                        internalResponseMsg)
                );

                // A failed request or an ErrorCode in the reply is only traced. responseMsg is
                // reset to OK, so the caller sees success either way.
                if (!responseMsg.IsOk() || internalResponseMsg.Params.Contains(SunapiMsgParam.ErrorCode))
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Error(
                        UnitDriverName,
                        this.UnitGuid,
                        "SunapiUnit::DoSetConfig_InputPin: Error occurred while setting input pin state.");
                }
            }
        }

        /// <summary>
        /// Sets an alarm output's idle state. It follows the same pattern as the input pin handler
        /// but uses IoRelayMode and the IO alarm output submenu.
        /// </summary>
        protected virtual IEnumerator<ITask> DoSetConfig_OutputPin(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps caps)
        {
            if (caps.InternalParams.TryGetValue(ParameterType.PinNumber, out ParamValuePair p)
                && int.TryParse(p.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx)
                && setConfigParams.Params.TryGetValue(ParameterType.IoRelayMode, out p))
            {
                SunapiCgiRequestMsg requestMsg;
                SunapiHttpResponseMsg internalResponseMsg;

                SunapiValuePairList valuePairList = new SunapiValuePairList();
                // Only the exact value open maps to NormallyOpen; every other value becomes
                // NormallyClose.
                string formatString = (p.Value == "open") ? "NormallyOpen" : "NormallyClose";
                valuePairList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.AlarmOutputIdleState, formatString, idx.ToString()));
                requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.Io, SunapiMsgSubmenu.AlarmOutput, SunapiMsgAction.Update, valuePairList);
                internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(
                    () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg,
                        internalResponseMsg)
                );

                // As with input pins, errors are traced and then hidden by resetting responseMsg
                // to OK.
                if (!responseMsg.IsOk() || internalResponseMsg.Params.Contains(SunapiMsgParam.ErrorCode))
                {
                    responseMsg.ResetToOkStatus();
                    DebugTrace.Error(
                        UnitDriverName,
                        this.UnitGuid,
                        "SunapiUnit::DoSetConfig_Output: Error occurred while setting output pin state.");
                }
            }
        }

        //other
        protected virtual IEnumerator<ITask> GetGeneralCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetGeneralCaps: Entry.");

            // The same device info page that DoSendCommand_Ping later reads to check the MAC
            // address.
            SunapiCgiRequestMsg requestMsg = new SunapiCgiRequestMsg(m_connectParams, SunapiMsgCgi.System, SunapiMsgSubmenu.DeviceInfo, SunapiMsgAction.View, null);
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg)
            );

            if (responseMsg.IsOk())
            {
                // The manufacturer is a fixed value. The other three come from the reply and are
                // written only when present, through the static UpdateOrAdd helper at the end of
                // the class.
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Manufacturer, "Samsung");
                UpdateOrAdd(m_capsBuilder.Configuration.Capabilities, ParameterType.Unit_FirmwareVersion, SunapiMsgParam.FirmwareVersion, internalResponseMsg);
                UpdateOrAdd(m_capsBuilder.Configuration.Capabilities, ParameterType.SerialNumber, SunapiMsgParam.SystemSerialNumber, internalResponseMsg);
                // The stored MAC is what DoSendCommand_Ping compares against on every ping.
                UpdateOrAdd(m_capsBuilder.Configuration.Capabilities, ParameterType.MacAddress, SunapiMsgParam.MacAddress, internalResponseMsg);
            }
            else
            {
                // Only traced here. responseMsg stays in error, and that stops GetCapabilities
                // right after this step.
                DebugTrace.Error(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetGeneralCaps: Failed to query system page.");
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetGeneralCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetVideoEncoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetVideoEncoderCaps: Entry.");

            // Without a default video encoder configuration the step returns with responseMsg
            // untouched. The unit then has no video encoder, and the chain goes on.
            EntityCapsConfiguration defaultVideoEncoderConfig = m_capsBuilder.Configuration.GetDefaultConfig(EntityType.VideoEncoder);
            if (defaultVideoEncoderConfig == null)
            {
                DebugTrace.Warning(
                    UnitDriverName,
                    UnitGuid,
                    "SunapiUnit::GetVideoEncoderCaps: Could not load default video encoder config from XML. Unit will not have a video encoder.");

                yield break;
            }

            // Holds one default stream configuration per codec, each looked up by name, and stores
            // null when one is missing. For example, if only h264 is configured, MJPEG and MPEG4
            // map to null and the step still continues.
            Dictionary<CodecType, EntityCapsConfiguration> defaultConfigs = new Dictionary<CodecType, EntityCapsConfiguration>(3);
            defaultConfigs[CodecType.H264] = defaultVideoEncoderConfig.GetVideoStreamConfig("h264");
            defaultConfigs[CodecType.MJPEG] = defaultVideoEncoderConfig.GetVideoStreamConfig("mjpeg");
            defaultConfigs[CodecType.MPEG4] = defaultVideoEncoderConfig.GetVideoStreamConfig("mpeg4");
            if (defaultConfigs[CodecType.H264] == null && defaultConfigs[CodecType.MJPEG] == null && defaultConfigs[CodecType.MPEG4] == null)
            {
                DebugTrace.Warning(
                    UnitDriverName,
                    UnitGuid,
                    "SunapiUnit::GetVideoEncoderCaps: Could not load any default video stream configurations from XML. Unit will not have a video encoder.");

                yield break;
            }

            // For each channel, video encoder caps and then hardware motion detection caps are
            // read from both parsed pages. Neither result is checked inside the loop;
            // GetCapabilities checks responseMsg once the whole step ends.
            foreach (SunapiChannel channel in m_channels)
            {
                yield return new SafeIterativeTask(
                    () => channel.GetVideoEncoderCaps(responseMsg, m_attributes, m_cgis, defaultVideoEncoderConfig, defaultConfigs)
                );
                yield return new SafeIterativeTask(
                    () => channel.GetHardwareMotionDetectionCaps(responseMsg, m_attributes, m_cgis)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetVideoEncoderCaps: Exit.");

        }

        protected virtual IEnumerator<ITask> GetVideoDecoderCaps(ResponseMsg responseMsg)
        {
            // Video decoder caps are not read. The step finishes at once and leaves responseMsg as
            // it was.
            yield break;
        }

        protected virtual IEnumerator<ITask> GetAudioEncoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetAudioEncoderCaps: Enter.");


            // Without a default audio encoder configuration the step ends quietly, and no channel
            // gets audio encoder caps.
            EntityCapsConfiguration defaultAudioEncoderConfig = m_capsBuilder.Configuration.GetDefaultConfig(EntityType.AudioEncoder);

            if (defaultAudioEncoderConfig == null)
            {
                DebugTrace.Warning(
                    UnitDriverName,
                    UnitGuid,
                    "SunapiUnit::GetAudioEncoderCaps: Could not load default Audio encoder config from XML. Unit will not have an Audio encoder.");

                yield break;
            }

            // Each channel gets the same default configuration along with both parsed pages.
            foreach (var channel in m_channels)
            {
                yield return new SafeIterativeTask(
                    () => channel.GetAudioEncoderCaps(responseMsg, m_attributes, m_cgis, defaultAudioEncoderConfig)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetAudioEncoderCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetAudioDecoderCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetAudioDecoderCaps: Enter.");


            // Same pattern as the audio encoder step, using the default audio decoder
            // configuration.
            EntityCapsConfiguration defaultAudioDecoderConfig = m_capsBuilder.Configuration.GetDefaultConfig(EntityType.AudioDecoder);

            if (defaultAudioDecoderConfig == null)
            {
                DebugTrace.Warning(
                    UnitDriverName,
                    UnitGuid,
                    "SunapiUnit::GetAudioDecoderCaps: Could not load default Audio decoder config from XML. Unit will not have an Audio decoder.");

                yield break;
            }

            foreach (var channel in m_channels)
            {
                yield return new SafeIterativeTask(
                    () => channel.GetAudioDecoderCaps(responseMsg, m_attributes, m_cgis, defaultAudioDecoderConfig)
                );
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetAudioDecoderCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetPtzCaps: Enter.");

            // The default PtzMotor configuration is handed to every channel. It is then removed
            // from the builder's sub-entity list, so it is no longer among the sub-entity
            // configurations when BuildEntityCaps runs.
            EntityCapsConfiguration defaultCapConfiguration = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            if (m_channels != null)
            {
                foreach (var channel in m_channels)
                {
                    DebugTrace.Info(
                        UnitDriverName,
                        m_unitGuid,
                        "SunapiUnit::GetPtzCaps: Getting PTZ capabilities on channel : " + channel.ChannelNumber);

                    yield return new SafeIterativeTask(
                        () => channel.GetPtzCaps(responseMsg, m_attributes, m_cgis, defaultCapConfiguration)
                    );
                }
            }

            m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Remove(defaultCapConfiguration);

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetPtzCaps: Exit.");
        }

        protected virtual IEnumerator<ITask> GetIOCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetIOCaps: Enter.");

            // Input pins are counted by MaxAlarmInput in the Eventsource group, output pins by
            // MaxAlarmOutput in the IO group. Each default configuration that exists is expanded
            // into one configuration per pin.
            EntityCapsConfiguration inputConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.InputPin);
            if (inputConfig != null)
            {
                GetInputOutputPinCaps(inputConfig, "./group[@name='Eventsource']/category[@name='Limit']/attribute[@name='MaxAlarmInput']");
            }

            EntityCapsConfiguration outputConfig = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.OutputPin);
            if (outputConfig != null)
            {
                GetInputOutputPinCaps(outputConfig, "./group[@name='IO']/category[@name='Limit']/attribute[@name='MaxAlarmOutput']");
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetIOCaps: Exit.");

            // All the work above is synchronous. The iterator yields no tasks and leaves
            // responseMsg unchanged.
            yield break;
        }

        private void GetInputOutputPinCaps(EntityCapsConfiguration defaultConfig, string xpath)
        {
            // Pins can only be counted from the attributes page, so without it, or without a
            // default configuration, nothing is added.
            if (m_attributes == null || defaultConfig == null)
            {
                return;
            }

            // Replicate as many input/output pin caps as reported as max supported by unit
            if (m_attributes.GetAttributeValue(xpath, out int pinCount))
            {
                // Pin numbers start at 1. For example, MaxAlarmInput 2 adds two input
                // configurations with PinNumber 1 and 2. If the count can't be read, no pin
                // configurations are added.
                for (int i = 1; i <= pinCount; ++i)
                {
                    // Each pin gets its own copy of the default configuration, limited to a single
                    // instance. Both NumberOfInstances and its Specified flag are set, the usual
                    // XML serialization pair for an optional value.
                    EntityCapsConfiguration pinConfig = new EntityCapsConfiguration(defaultConfig);
                    pinConfig.NumberOfInstances = 1;
                    pinConfig.NumberOfInstancesSpecified = true;
                    pinConfig.InternalCapabilities.UpdateOrAdd(ParameterType.PinNumber, i);
                    m_capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(pinConfig);
                }
            }
        }

        protected virtual IEnumerator<ITask> GetSerialCaps(ResponseMsg responseMsg)
        {
            // Serial caps are not read. The step finishes at once and leaves responseMsg as it
            // was.
            yield break;
        }

        protected virtual IEnumerator<ITask> GetEdgePlaybackCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetEdgePlaybackCaps: Enter.");

            // The step needs both parsed pages. Without m_attributes the whole step, including its
            // exit trace, is skipped.
            if (m_attributes != null)
            {
                if (m_cgis == null)
                {
                    yield break;
                }

                // Every channel reads its own edge playback caps before a channel is chosen for
                // the unit-wide settings below.
                foreach (var ch in m_channels)
                {
                    yield return new SafeIterativeTask(
                        () => ch.GetEdgePlaybackCaps(responseMsg, m_attributes, m_cgis)
                    );
                }

                // Find only first valid channel
                SunapiChannel validChannel = m_channels.FirstOrDefault(c => c != null && c.IsEdgePlaybackSupported && c.IsVideoEncoderPresent);
                // Only the first channel that supports edge playback and has a video encoder
                // decides the unit-wide playback settings. With no such channel, none of the
                // parameters below are set.
                if (validChannel != null)
                {
                    // The RTSP-related settings apply only when that channel's Media support lists
                    // Stream.RTPOverRTSPOverTCP as true. For example, channel 1 is looked up as
                    // channel[@number='1'].
                    if (m_attributes.GetAttributeValue(
                            string.Format("./group[@name='Media']/category[@name='Support']/channel[@number='{0}']/attribute[@name='Stream.RTPOverRTSPOverTCP']",
                                validChannel.ChannelNumber), out bool rtpOverRtspOverTcpEnabled) && rtpOverRtspOverTcpEnabled)
                    {
                        // Each UpdateNegativeSupportCheck call receives the value for one
                        // parameter. scaleSupport is reused as a plain boolean: true for reverse
                        // scale and for absolute and relative speed, false for RTSP track info,
                        // ONVIF playback control and session timeout.
                        bool scaleSupport = true;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.ScaleIsReverseSupported, ref scaleSupport);

                        // The RTP transport value is rtsp_tcp and the RTSP transport value is
                        // rtsp. Both are passed with a ',' character, as list values.
                        string concatString = @"rtsp_tcp";
                        string discardString = @"rtsp";
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.RtspSessionRtpTransportProtocol, ref concatString, ',');
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.RtspSessionRtspTransportProtocol, ref discardString, ',');

                        scaleSupport = true;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.SpeedIsAbsoluteSupported, ref scaleSupport);

                        scaleSupport = true;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.SpeedIsRelativeSupported, ref scaleSupport);

                        scaleSupport = false;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.RtspTrackInfoIsSupported, ref scaleSupport);

                        scaleSupport = false;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.OnvifPlaybackControlIsSupported, ref scaleSupport);

                        scaleSupport = false;
                        SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.OnvifSessionTimeoutIsSupported, ref scaleSupport);
                    }

                    // This sits outside the RTSP check but still inside the valid-channel branch.
                    // The suggested maximum number of streams equals the channel count (4 channels
                    // give 4), and scale increments is set to 1.
                    SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.MaxStreamingSuggested, m_channels.Count);
                    SunapiHelpers.UpdateNegativeSupportCheck(m_capsBuilder.Configuration, ParameterType.ScaleIncrementsSupported, 1);
                }

                DebugTrace.Info(
                    UnitDriverName,
                    m_unitGuid,
                    "SunapiUnit::GetEdgePlaybackCaps: Exit.");
            }

            yield break;
        }

        protected virtual IEnumerator<ITask> GetEventCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetEventCaps: Enter.");

            int maxQueueCount;

            // The queue size comes from MaxEventQueueCount in the builder's internal capabilities.
            // It falls back to 15 when the builder is null, the value is absent or it doesn't
            // parse as an invariant-culture integer.
            if (m_capsBuilder == null || !m_capsBuilder.Configuration.InternalCapabilities.TryGetValue(ParameterType.MaxEventQueueCount, out ParamValuePair p)
                || !int.TryParse(p.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxQueueCount))
            {
                maxQueueCount = 15;
            }

            if (m_eventManager != null)
            {
                // The client is created with its own SunapiUnitInfo and reads its event caps from
                // the cgis page. Without an event manager the unit gets no client, and UnitReady
                // starts no stream.
                m_eventClient = m_eventManager.Create(new SunapiUnitInfo(m_connectParams, UnitDriverName, UnitGuid, m_capsBuilder), maxQueueCount);
                m_eventClient.GetEventCaps(m_cgis);
            }

            DebugTrace.Info(
                UnitDriverName,
                m_unitGuid,
                "SunapiUnit::GetEventCaps: Exit.");

            yield break;
        }

        protected virtual IEnumerator<ITask> GetDriverSpecificCaps(ResponseMsg responseMsg)
        {
            // Last step before BuildEntityCaps. Each channel adds its own driver-specific caps,
            // and GetCapabilities checks responseMsg after all of them.
            if (m_channels != null)
            {
                foreach (var channel in m_channels)
                {
                    DebugTrace.Info(
                        UnitDriverName,
                        m_unitGuid,
                        "SunapiUnit::GetDriverSpecificCaps: Getting driver specific capabilities on channel : " + channel.ChannelNumber);

                    yield return new SafeIterativeTask(
                        () => channel.GetDriverSpecificCaps(responseMsg)
                    );
                }
            }
        }

        /// <summary>
        /// Copies one reply parameter into the caps container. Null or empty values are skipped, so
        /// a missing field never overwrites an existing entry with a blank.
        /// </summary>
        private static void UpdateOrAdd(ParamValuePairContainer container, ParameterType parameterType, SunapiMsgParam sunapiMsgParam, SunapiHttpResponseMsg responseMsg)
        {
            string value = responseMsg.Params.GetValue(sunapiMsgParam);
            if (!string.IsNullOrEmpty(value))
            {
                container.UpdateOrAdd(parameterType, value);
            }
        }
    }
}
