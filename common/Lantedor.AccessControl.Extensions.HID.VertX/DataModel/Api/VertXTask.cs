using System.Collections.Generic;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>A gateway task, with the tasks that must restart with it (itself first).</summary>
    public class VertXTask
    {
        public VertXTask(GatewayTask task, string friendlyName, int order, params GatewayTask[] dependents)
        {
            Task = task;
            FriendlyName = friendlyName;
            Order = order;
            Dependents = dependents;
        }

        public GatewayTask Task { get; private set; }

        public string FriendlyName { get; private set; }

        /// <summary>The place of the task in a restart sequence, lowest first.</summary>
        public int Order { get; private set; }

        public GatewayTask[] Dependents { get; private set; }

        public void CopyTasksInto(ISet<GatewayTask> tasks)
        {
            tasks.Add(Task);
            foreach (var dependent in Dependents)
                tasks.Add(dependent);
        }
    }
}
