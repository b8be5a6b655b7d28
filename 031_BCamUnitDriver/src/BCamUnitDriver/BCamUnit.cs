/*
 * Holds one B-Cam unit and its link to a dock device. DoSetConfig claims a device ID through the
 * shared ownership tracker and, once the tracker accepts it, records it in Caps. Stop gives the ID
 * back to the tracker. ImportFile reports an uploaded file to the host as a finished video import.
 * FileTransferPath is not stored: each read asks the tracker for the folder of the current
 * UserName.
 */
using System;
using System.Collections.Generic;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace BCamUnitDriver
{
    /// <summary>
    /// One B-Cam user. Its config links it to the device ID its dock reports; the files that dock
    /// uploads for that device are written under FileTransferPath and reported to the host as
    /// video imports.
    /// </summary>
    public class BCamUnit : AbstractUnit
    {
        private readonly IBCamDeviceOwnershipTracker m_deviceOwnershipTracker;
        private readonly BCamDriverConfiguration m_driverConfig;

        public BCamUnit(ConnectParams connectParams, IUnitDriverCallbacks driverCallbacks, DispatcherQueue dispatcherQueue,
            IBCamDeviceOwnershipTracker deviceOwnershipTracker, BCamDriverConfiguration driverConfig)
            : base(connectParams, driverCallbacks, dispatcherQueue)
        {
            m_deviceOwnershipTracker = deviceOwnershipTracker;
            m_driverConfig = driverConfig;
        }

        /// <summary>
        /// Names the unit's import folder and is sent as the CameraId of every import event.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The per-user folder under the driver's import folder.
        /// </summary>
        public string FileTransferPath => m_deviceOwnershipTracker.GetDefaultImportPath(UserName);

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // An empty EntityGuid addresses this unit itself. Any other GUID that is not UnitGuid
            // gets entity-not-found, and nothing is applied.
            if (setConfigParams.EntityGuid != Guid.Empty && setConfigParams.EntityGuid != UnitGuid)
            {
                responseMsg.SetErrorEntityNotFound(setConfigParams.EntityGuid);
                yield break;
            }

            // Only the linked device ID parameter has an effect; other parameters pass through
            // unchanged. A refusal stops the loop, so a link made earlier in the same call stays
            // in place.
            foreach (var paramValue in setConfigParams.Params)
            {
                if (paramValue.ParamEnum == ParameterType.UnitSpecific_LinkedDeviceId)
                {
                    // The tracker is asked first, so Caps never shows a device ID that another
                    // unit owns.
                    if (!m_deviceOwnershipTracker.UpdateDeviceId(UnitGuid, paramValue.Value))
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidConfig, string.Format("B-Cam device {0} is already linked to another unit", paramValue.Value));
                        yield break;
                    }
                    Caps.Params.UpdateOrAdd(ParameterType.UnitSpecific_LinkedDeviceId, paramValue.Value);
                }
            }
        }

        public override IEnumerator<ITask> Stop()
        {
            // Releases this unit's device ID so another unit can link it.
            m_deviceOwnershipTracker.RemoveDeviceId(UnitGuid);
            yield break;
        }

        /// <summary>
        /// Reports an uploaded file to the host through the unit's video notifier.
        /// </summary>
        public void ImportFile(string filePath)
        {
            // Events go to video notifier 1. A unit without one only logs the file path and
            // reports nothing to the host.
            var videoNotifierCaps = Caps.GetSubEntityCaps(EntityType.VideoNotifier, 1);
            if (videoNotifierCaps == null)
            {
                DebugTrace.Error(BCamUnitDriver.UnitDriverName, UnitGuid, "No video notifier to report file ", filePath);
                return;
            }

            var importEvent = new OnEvent(EventType.VideoImport, videoNotifierCaps.Guid);
            importEvent.Params.UpdateOrAdd(ParameterType.VideoFilePath, filePath);
            // Marks the transfer as complete, so the host treats the file as fully written.
            importEvent.Params.UpdateOrAdd(ParameterType.VideoTransferComplete, true);
            importEvent.Params.UpdateOrAdd(ParameterType.CameraId, UserName);
            m_driverCallbacks.SendBackEvent(UnitGuid, importEvent);
        }
    }
}
