/*
 * Represents one connected ATEME unit on top of AbstractUnit and turns driver commands into calls
 * on the AtemeCommunicationClient it was given. GetCapabilities reads the board type, the input
 * count and codec, and one presentation name per stream. It caches these values, and the
 * stream-index math in GetStreamUri, SetConfig and Start/StopStream depends on them. It also
 * builds one ZentevexVirtualSerialClient per serial-port entity, keyed by entity Guid, and checks
 * them all in parallel. Commands for a Guid held in that map go to its serial client, and
 * video-stream commands go to the multicast calls.
 */
using WeltaTec;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;

namespace WeltaTec
{
    class AtemeUnit : AbstractUnit
    {
        public ConnectParams ConnectParameters
        {
            get
            {
                return m_connectParams;
            }
        }

        /// <summary>
        /// Handed in at construction, then stopped in Stop and disposed in Dispose by this unit.
        /// </summary>
        private AtemeCommunicationClient m_communicationClient;
        private string m_codecType = string.Empty;
        /// <summary>
        /// Input count reported by the unit; it stays 0 until LoadNbInputsAndCodec gets a reply.
        /// </summary>
        private int m_nbInputs;
        /// <summary>
        /// Inputs multiplied by the streams per encoder; it stays 0 when the caps have no video
        /// encoder or stream.
        /// </summary>
        private int m_nbStreams;
        private bool m_isDisposed;

        /// <summary>
        /// Position i holds the name for 1-based stream index i+1, in the order
        /// LoadPresentationName fetched them.
        /// </summary>
        private List<string> m_presentationNames = new List<string>();
        /// <summary>
        /// Keyed by serial-port entity Guid; whether a Guid is present decides if start, stop and
        /// serial-data commands go to a serial client.
        /// </summary>
        private ThreadSafeDictionary<Guid, ZentevexVirtualSerialClient> m_VirtualSerialClients = new ThreadSafeDictionary<Guid, ZentevexVirtualSerialClient>();

        public AtemeUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, AtemeCommunicationClient communicationClient)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_communicationClient = communicationClient;
            // Cleared so that only a non-empty board type read in GetCapabilities sets the model
            // name.
            m_connectParams.ModelName = string.Empty;
            m_VirtualSerialClients = new ThreadSafeDictionary<Guid, ZentevexVirtualSerialClient>();
        }

        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_communicationClient != null)
                    {
                        m_communicationClient.Dispose();
                    }
                    
                }
                m_isDisposed = true;
            }
            // The base cleanup runs on every call, even after this class's own cleanup has already
            // run once.
            base.Dispose(disposing);
        }

        public override IEnumerator<ITask> Stop()
        {
            if (m_communicationClient != null)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return m_communicationClient.StopConnection();
                });
            }
        }

        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;

            string modelName = string.Empty;
            // The callback stores the reply in modelName, which is read after the task completes;
            // an empty reply leaves the model name unchanged.
            yield return new SafeIterativeTask(() =>
            {
                return m_communicationClient.GetBoardType((string reception) =>
                {
                    modelName = reception;
                });
            });

            if (!string.IsNullOrEmpty(modelName))
            {
                m_connectParams.ModelName = modelName;
            }

            // Missing caps or a zero input count both set the same error, yet the serial-port
            // checks below still run.
            if(m_Caps != null)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return LoadNbInputsAndCodec();
                });

                if (m_nbInputs > 0)
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        return LoadPresentationName();
                    });
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitError, "could not read ateme configuration file");
                }

            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "could not read ateme configuration file");
            }


            // Each check runs as its own task on the dispatcher queue and posts once to this port
            // when done. The join on serialPorts.Count posts holds GetCapabilities until every
            // check has reported.
            Port<EmptyValue> serialCheckCompletionPort = new Port<EmptyValue>();
            List<EntityCaps> serialPorts = Caps.GetSubEntityCapsList(EntityType.SerialPort);
            foreach (EntityCaps serialPort in serialPorts)
            {
                ZentevexVirtualSerialClient virtualSerialClient = new ZentevexVirtualSerialClient(m_driverCallbacks, Caps, serialPort, m_connectParams);
                // Assigning through the indexer replaces any client already stored for that Guid,
                // so repeated GetCapabilities calls keep one client per port.
                m_VirtualSerialClients[serialPort.Guid] = virtualSerialClient;

                Arbiter.Activate(m_dispatcherQueue,
                    new SafeIterativeTask(() =>
                    {
                        return CheckSerialAvailability(serialPort, virtualSerialClient, serialCheckCompletionPort);
                    }));
            }

            if (serialPorts.Count > 0)
            {
               yield return serialCheckCompletionPort.Join(serialPorts.Count, e => { });
            }            
        }

        /// <summary>
        /// Runs one serial client's availability check and stores the outcome as the port's
        /// AlwaysAvailable parameter. The final post is what counts toward the join in
        /// GetCapabilities, so it has to stay after the check.
        /// </summary>
        private IEnumerator<ITask> CheckSerialAvailability(EntityCaps entityCaps, ZentevexVirtualSerialClient virtualSerialClient, Port<EmptyValue> serialCheckCompletionPort)
        {
            ResponseMsg responseMsg = new ResponseMsg();

            yield return new SafeIterativeTask(() =>
            {
                return virtualSerialClient.CheckSerialAvailability(entityCaps, m_dispatcherQueue, responseMsg);
            });

            entityCaps.Params.UpdateOrAdd(ParameterType.AlwaysAvailable, responseMsg.IsOk());

            serialCheckCompletionPort.Post(null);
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Starts as UnitError and becomes OK only when a non-empty board type comes back; an
            // empty reply is reported as RequestTimeout.
            responseMsg.ResponseParams.StatusCode = StatusCode.UnitError;

            string ping = string.Empty;

            yield return new SafeIterativeTask(() =>
            {
                return m_communicationClient.GetBoardType((string received) =>
                {
                    ping = received;
                });
            });

            if (string.IsNullOrEmpty(ping))
            {
                responseMsg.SetErrorInfo(StatusCode.RequestTimeout, "Could not ping Ateme unit");
            }
            else
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            OnCommand onCmd = (OnCommand)responseMsg.ResponseParams;

            if (entityCaps != null)
            {
                ParamValuePairResponse param = new ParamValuePairResponse();
                param.ParamEnum = ParameterType.StreamUri;

                int index = GetStreamIndexZeroBase(entityCaps);
                // The bound check keeps the list lookup in range, including before any names have
                // been loaded. Without a StreamUriFormat, the StreamUri parameter is still added
                // with no value.
                if (index < m_presentationNames.Count)
                {
                    if (entityCaps.InternalParams.Contains(ParameterType.StreamUriFormat))
                    {
                        string formatUri = entityCaps.InternalParams[ParameterType.StreamUriFormat].Value;
                        // Placeholder {0} takes the unit IPv4 address, {1} the fixed 554 and {2}
                        // the stream's presentation name.
                        param.Value = string.Format(formatUri, m_connectParams.IPv4, 554, m_presentationNames[index]);
                    }

                    onCmd.Params.Add(param);
                }
            }

            // OK is returned even when no parameter was added.
            onCmd.StatusCode = StatusCode.OK;
            yield break;
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            if (setConfigParams.Params.Contains(ParameterType.IPAddress) &&
                setConfigParams.Params.Contains(ParameterType.Port))
            {
                EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
                // The unit call takes the 1-based stream index.
                int index = GetStreamIndex(entityCaps);

                string address = setConfigParams.Params[ParameterType.IPAddress].Value;
                // int.Parse throws a FormatException for a non-numeric port.
                int port = int.Parse(setConfigParams.Params[ParameterType.Port].Value);

                yield return new SafeIterativeTask(() =>
                {
                    return m_communicationClient.SetMuliticastAddress(address, port, index);
                });
            }

            // OK is reported even when IP address or port is missing and nothing was sent.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
        }

        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
            {
                yield return new SafeIterativeTask(() =>
                {
                    return m_VirtualSerialClients[sendCommandParams.EntityGuid].SendSerialData(sendCommandParams.hexData);
                });

                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            // The serial lookup wins; an entity that is neither a serial port nor a VideoStream
            // gets no status set here.
            if(m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
            {
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Start();
            }
            else if (entityCaps.Type == EntityType.VideoStream)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return ChangeMulticastStatus(Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid), responseMsg, true);
                });
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            EntityCaps entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            if (m_VirtualSerialClients.ContainsKey(sendCommandParams.EntityGuid))
            {
                m_VirtualSerialClients[sendCommandParams.EntityGuid].Stop();
            }
            else if (entityCaps.Type == EntityType.VideoStream)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return ChangeMulticastStatus(Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid), responseMsg, false);
                });
            }
        }

        private IEnumerator<ITask> LoadPresentationName()
        {
            // Cleared so that a repeated GetCapabilities rebuilds the list rather than appending
            // to it.
            m_presentationNames.Clear();

            // Queries 1-based indices 1..m_nbStreams; an empty reply still adds an empty string,
            // which keeps list position equal to index minus one.
            for (int videoIndex = 1; videoIndex <= m_nbStreams; videoIndex++)
            {
                string presentationName = string.Empty;

                yield return new SafeIterativeTask(() =>
                {
                    return m_communicationClient.GetPresentationName(videoIndex,
                        (string received) =>
                        {
                            presentationName = received;
                        });
                });
                m_presentationNames.Add(presentationName);                
            }
        }

        private IEnumerator<ITask> LoadNbInputsAndCodec()
        {
            yield return new SafeIterativeTask(() =>
            {
                return m_communicationClient.GetNbInputs((int received) =>
                {
                    m_nbInputs = received;
                });
            });

            // Stream count comes from the first video encoder only: 2 inputs and 3 streams give
            // m_nbStreams 6. The codec is the first stream's EncodingType.
            var videoEncoders = m_Caps.GetSubEntityCapsList(EntityType.VideoEncoder);
            if (videoEncoders != null && videoEncoders.Count > 0)
            {
                var video = videoEncoders[0].GetSubEntityCapsList(EntityType.VideoStream);
                if (video != null && video.Count > 0)
                {
                    m_nbStreams = m_nbInputs * video.Count;
                    m_codecType = video[0].Params[ParameterType.EncodingType].Value;
                }
            }
        }

        private int GetStreamIndex(EntityCaps entityCaps)
        {
            return GetStreamIndexZeroBase(entityCaps) + 1;
        }

        private int GetStreamIndexZeroBase(EntityCaps entityCaps)
        {
            // Parent number plus inputs times stream number: with 4 inputs, parent 1 and stream 2,
            // the result is 1 + 4*2 = 9, and GetStreamIndex gives 10.
            return (int)entityCaps.ParentCaps.NumberZeroBased + m_nbInputs * ((int)entityCaps.NumberZeroBased);
        }

        private IEnumerator<ITask> ChangeMulticastStatus(EntityCaps entityCaps, ResponseMsg responseMsg, bool enable)
        {
            int index = GetStreamIndex(entityCaps);
            // Indices beyond the loaded presentation names are skipped without a call, and OK is
            // still reported.
            if (index != 0 && index <= m_presentationNames.Count)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return m_communicationClient.MuliticastStatusChange(index, enable);
                });
            }

            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
        }
    }
}
