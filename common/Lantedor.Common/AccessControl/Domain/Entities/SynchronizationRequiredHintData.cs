namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>Why a unit is to be synchronized, with what the asker knows of what changed.</summary>
    public abstract class SynchronizationRequiredHintData
    {
        /// <summary>The Directory (a plugin) tells what is to be synchronized.</summary>
        public sealed class FromDirectoryPluginHint : SynchronizationRequiredHintData
        {
            public string Data { get; set; }
        }
    }
}
