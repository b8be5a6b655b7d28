/*
 * Base for a driver's discovery side: it keeps the callbacks and dispatcher queue handed to Init,
 * and turns a container of discovered parameter pairs into ConnectParams. The config and command
 * hooks are defaults that report CommunicationFailure or return no caps until a derived class
 * overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public abstract class AbstractUnitDriverDiscovery : IUnitDriverDiscoveryImpl
    {
        protected IUnitDriverDiscoveryCallbacks m_comAdapter;
        protected DispatcherQueue m_dispatcherQueue;

        public AbstractUnitDriverDiscovery()
        {
        }

        #region IUnitDriver interface
        public override void Init(IUnitDriverDiscoveryCallbacks comAdapter, DispatcherQueue dispatcherQueue)
        {
            m_comAdapter = comAdapter;
            m_dispatcherQueue = dispatcherQueue;
        }

        /// <summary>
        /// A null container gives a default ConnectParams. When a parameter appears twice, the
        /// later pair overwrites the earlier one, and parameter types not listed here are ignored.
        /// </summary>
        public virtual ConnectParams GetConnectParams(ParamValuePairContainer paramContainer)
        {
            ConnectParams desc = new ConnectParams();
            if (paramContainer != null)
            {
                foreach (ParamValuePair pair in paramContainer)
                {
                    switch (pair.ParamEnum)
                    {
                        case ParameterType.IPv4:
                            desc.IPv4 = pair.Value;
                            break;
                        case ParameterType.UnitSpecific_ControlPort:
                            {
                                uint controlPort;
                                // A value that does not parse as an unsigned integer leaves the
                                // port at its default, and no error is reported.
                                if (uint.TryParse(pair.Value, out controlPort))
                                {
                                    desc.ControlPort = controlPort;
                                }
                            }
                            break;
                        case ParameterType.SecureControlPort:
                            {
                                uint controlPort;
                                if (uint.TryParse(pair.Value, out controlPort))
                                {
                                    desc.SecureControlPort = controlPort;
                                }
                            }
                            break;
                        case ParameterType.UserName:
                            desc.UserName = pair.Value;
                            break;
                        case ParameterType.UserPassword:
                            desc.Password = pair.Value;
                            break;
                        case ParameterType.DiscoverySpecific_RefuseUnsecureAuth:
                            bool refuseUnsecureAuth;
                            // Only "true" or "false", in any letter case, are accepted; anything
                            // else leaves the default.
                            if (bool.TryParse(pair.Value, out refuseUnsecureAuth))
                            {
                                desc.RefuseUnsecureAuth = refuseUnsecureAuth;
                            }
                            break;
                        case ParameterType.UnitSpecific_ServiceUri:
                            desc.ServiceUri = pair.Value;
                            Uri uri = new Uri(desc.ServiceUri);
                            desc.UseSSL = (uri.Scheme == System.Uri.UriSchemeHttps) ? true : false;
                            break;
                        default:
                            break;
                    }
                }
            }
            return desc;
        }

        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }

        /// <summary>
        /// Get detailed capabilities of the driver.
        /// </summary>
        /// <param name="caps">The discovery capabilities.</param>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            // No discovery capabilities unless overridden.
            caps = null;
        }

        /// <summary>
        /// Send a config from DriverParams
        /// </summary>
        /// <param name="setConfigParams">The config parameters.</param>
        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            // Not supported here; always reports CommunicationFailure.
            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
            yield break;
        }

        /// <summary>
        /// Send a command of discoveryment from CommandParams
        /// </summary>
        /// <param name="sendCommandParams">The command.</param>
        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand sendCommandParams, ResponseMsg responseMsg)
        {
            // Not supported here; always reports CommunicationFailure.
            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
            yield break;
        }


        #endregion
    }
}
