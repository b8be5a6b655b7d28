using System;
using Lantedor.Epsilon.Common.Interfaces.ActionParameters;
using Lantedor.Epsilon.Common.Interfaces.ActionParameters.TileView.Video;
using Lantedor.Epsilon.Common.Interfaces.VideoDomain.BusinessObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Application;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
    /// <summary>
    /// Answers a camera-list request with an AnswerCameraList action posted back to the requesting
    /// application. Only a Server Admin workspace replies; every other application type does
    /// nothing.
    /// </summary>
    internal sealed class RequestListeningCameras : ActionHandler
    {
        public override ActionType ActionType => ActionType.RequestListeningCamera;

        /// <summary>
        /// Always false, whatever the action holds.
        /// </summary>
        public override bool CanExecute(Action action)
        {
            return false;
        }

        public override void Execute(Action action)
        {
            var applicationType = Workspace.ApplicationType;
            switch (applicationType)
            {
                case ApplicationType.ServerAdmin:
                {
                    // If Server Admin is the source application, we should repond that way by doing a post transaction.
                    var transaction = Workspace.Proxy.EventManager.BeginEventTransaction();

                    // Send the response containing the list of cameras
                    AnswerCameraListAction answer = ActionBuilder.Build(ActionType.AnswerCameraList) as AnswerCameraListAction;
                    // If the builder does not return an AnswerCameraListAction, nothing is posted
                    // and the opened transaction is never ended.
                    if (answer != null)
                    {
                        answer.SourceApplication      = Workspace.Proxy.ApplicationGuid;
                        // The reply goes only to the application that sent the request.
                        answer.DestinationApplications.Add(action.SourceApplication);
                        answer.Timestamp = DateTime.UtcNow;

                        // Add the cameras to the list
                        var videoService = Workspace.Services.Get<IVideoService>();
                        // With no video service registered, the answer is still posted, with
                        // Cameras left unset.
                        if (videoService != null)
                        {
                            answer.Cameras = videoService.GetRegistredCameraList();
                        }

                        // Fire an event telling that we want the camera list from Server Admin
                        Event e = EventBuilder.Build(EventType.RequestCameraList, true);
                        e.SourceApplication = Workspace.Proxy.ApplicationGuid;
                        e.SourceEntity      = Workspace.Proxy.CurrentUserGuid;
                        // The source event reuses the answer's timestamp so both carry the same
                        // instant.
                        e.Timestamp         = answer.Timestamp;

                        // Set the answer to be the source event
                        answer.SourceEvent = e;

                        // Post answer at any time
                        answer.Schedule      = Lantedor.Synergis.Common.Guids.AlwaysSchedule;
                        answer.HandledByClient = true;
                        // The answer is added inside the transaction and posted only when
                        // EndEventTransaction runs on the next line.
                        Workspace.Proxy.EventManager.AddRoutable(transaction, answer);
                        Workspace.Proxy.EventManager.EndEventTransaction(transaction);
                    }

                    break;
                }
                default:
                    break;
            }
        }
    }
}
