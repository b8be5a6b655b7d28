/*
 * Swaps a camera unit by asking each archiver or auxiliary archiver role that owns the source
 * camera to transfer its video to the destination camera. SwapUnit subscribes to the proxy's
 * routable messages, sends the transfers and records their contexts, then waits on a completion
 * flag. OnProxyRoutableReceived matches progress messages by context, and DisplaySwapCameraResult
 * sets the success flag, localized message and completion flag that SwapUnit returns. A failure,
 * cancellation or abnormal termination ends the wait at once; success ends it only after every
 * sent transfer has reported success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.VideoManagement;
using System.Threading;
using System.Windows.Controls;
namespace Lantedor.Epsilon.ModuleVideo.UnitSwappers
{
    public sealed class CameraUnitSwapper : IUnitSwapper
    {
        /// <summary>
        /// Contexts of transfers still awaiting a final progress message; successes remove one
        /// entry, and any error clears them all.
        /// </summary>
        List<Guid> m_actionContexts;
        /// <summary>
        /// The three result fields are written by DisplaySwapCameraResult from the progress handler
        /// and read by SwapUnit after its wait.
        /// </summary>
        bool m_isCompleted;
        bool m_isSuccessfull;
        /// <summary>
        /// Starts empty, so a swap that sends no transfer returns failure with an empty message.
        /// </summary>
        string m_message = "";
        #region IUnitSwapper Members

        public EntityType SupportedEntityType
        {
            get { return EntityType.Camera; }
        }

        private void OnProxyRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            TransferVideoProgressAction progressAction = e.Routable as TransferVideoProgressAction;
            if(progressAction != null)
            {
                if(m_actionContexts.Contains(progressAction.Context))
                {
                    // One error settles the whole swap: clearing the list makes later messages for
                    // other contexts, even successes, no longer match. With two archivers, a
                    // failure from the first is reported and a later success from the second is
                    // ignored.
                    if (progressAction.ProgressInfo == TransferVideoProgressAction.Progress.Failed || progressAction.ProgressInfo == TransferVideoProgressAction.Progress.Cancelled || progressAction.ProgressInfo == TransferVideoProgressAction.Progress.Abnormal_Termination)
                    {
                        DisplaySwapCameraResult(progressAction.ProgressInfo);
                        m_actionContexts.Clear();
                    }
                    else if (progressAction.ProgressInfo == TransferVideoProgressAction.Progress.Success)
                    {
                        m_actionContexts.Remove(progressAction.Context);
                        if (!m_actionContexts.Any())
                            DisplaySwapCameraResult(progressAction.ProgressInfo);
                    }


                }
            }
        }

        public string CompleteSwap()
        {
            return null; //Nothing special to be done.
        }

        public UserControl GetAdvancedPropertiesUserControl()
        {
            return null; //No Advanced properties UI.
        }

        public SwapUnitResult SwapUnit(IDatastoreProxy proxy, Guid sourceUnitGuid, Guid destinationUnitGuid)
        {
            proxy.RoutableReceived += new EventHandler<RoutableReceivedEventArgs>(OnProxyRoutableReceived);
            // A fresh list per call, so contexts from an earlier swap are not matched.
            m_actionContexts = new List<Guid>();
            IBOCamera cameraServer = proxy.EntityManager.GetEntity<IBOCamera>(sourceUnitGuid);
            if(cameraServer != null)
            {
                foreach(Guid serverRoleGuid in cameraServer.Owners.Roles)
                {
                    IBORole serverRole = proxy.EntityManager.GetEntity<IBORole>(serverRoleGuid);
                    if(serverRole != null)
                    {
                        // Other owner roles, and role GUIDs that resolve to no entity, get no
                        // transfer.
                        if (serverRole.RoleType == RoleGuids.Archiver ||
                            serverRole.RoleType == RoleGuids.AuxiliaryArchiver)
                        {
                            TransferVideoAction transferVideoAction = new TransferVideoAction();
                            transferVideoAction.SourceCamera = sourceUnitGuid;
                            transferVideoAction.DestinationCamera = destinationUnitGuid;
                            serverRole.SendAction(transferVideoAction);
                            // This context is the key that progress messages are matched against.
                            m_actionContexts.Add(transferVideoAction.Context);
                        }
                    }
                }
            }
            // Blocks the calling thread, polling every 250 ms, until a progress message sets
            // m_isCompleted. If no archiver role owns the source camera, no transfer is sent and
            // the swap completes at once without success.
            if (!m_actionContexts.Any())
                m_isCompleted = true;
            while (!m_isCompleted)
            {
                Thread.Sleep(250);
            }
            return new SwapUnitResult(m_isSuccessfull, m_message, false);
        }

        /// <summary>
        /// Maps each terminal progress value to a success flag and a localized message;
        /// m_isCompleted is set for any value, which releases SwapUnit's wait.
        /// </summary>
        private void DisplaySwapCameraResult(TransferVideoProgressAction.Progress progress)
        {
            switch (progress)
            {
                case TransferVideoProgressAction.Progress.Success:
                    m_isSuccessfull = true;
                    m_message = TLanguage.GetString(6697);//"The camera has been replaced successfully";
                    break;

                case TransferVideoProgressAction.Progress.Abnormal_Termination:
                    m_isSuccessfull = false;
                    m_message = TLanguage.GetString(6695);
                    break;

                case TransferVideoProgressAction.Progress.Cancelled:
                    m_isSuccessfull = false;
                    m_message = TLanguage.GetString(800);//Cancelled
                    break;

                case TransferVideoProgressAction.Progress.Failed:
                    m_isSuccessfull = false;
                    m_message = TLanguage.GetString(7327);//camera replace failed
                    break;
            }
            m_isCompleted = true;
        }
        #endregion
    }
}
