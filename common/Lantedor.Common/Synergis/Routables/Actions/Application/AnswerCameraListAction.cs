// Written from its caller in 054 (the listening cameras request handler answers with the cameras the workstation's
// video service shows); ActionBuilder makes it for ActionType.AnswerCameraList.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Routables.Actions.Application
{
    public class AnswerCameraListAction : Action
    {
        /// <summary>Gets or sets the cameras the answering workstation shows.</summary>
        public List<Guid> Cameras { get; set; }
    }
}
