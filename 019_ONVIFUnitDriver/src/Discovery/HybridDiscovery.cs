/*
 * Handles start and stop discovery commands here and hands every other command type to the base
 * discovery handler. Each found device is stored in the unit dictionary, a root causality is
 * added, and its discovery capabilities are then fetched as a task on the dispatcher queue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Discovery
{
    public class HybridDiscovery : OnvifDiscovery
    {
        public HybridDiscovery()
            : base()
        {
            // this mode of discovery hybrid needs to remove error units only, otherwise its ok to leave them be
            m_removeUnitOnConnectionError = true;
        }

        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            // A null command yields nothing and leaves responseMsg unchanged.
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    case DiscoveryCommandType.StartDiscovery:
                        StartDiscovery(command);
                        break;
                    case DiscoveryCommandType.StopDiscovery:
                        StopDiscovery();
                        break;
                    default:
                        // The base iterator runs as a nested task, and the yield break skips the
                        // status line below.
                        yield return new SafeIterativeTask(() => base.SendDiscoveryCommand(unitGuid, command, responseMsg));
                        yield break;
                }

                // Set after commands handled here; forwarded commands keep the status the base
                // handler wrote.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
        }

        protected void OnDeviceFound(OnDiscoveryEvent e)
        {
            // Events arriving after disposal are dropped, so nothing is stored or scheduled.
            if (m_disposed)
            {
                return;
            }

            // An exception at any step is swallowed, and the steps after it in this block are
            // skipped.
            try
            {
                m_unitDictionary.Add(e.EntityGuid, e.Params);
                CcrHelpers.AddRootCausality(GetRootCausalityDescription(e), m_dispatcherQueue);
                Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => GetDiscoveryCaps(e)));
            }
            catch(Exception)
            {
            }
        }
    }
}
