using System;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Contextual Action Group for Synergis Support Logs
    /// </summary>
    [ContextualActionGroup(3500)]
    public sealed class SynergisSupportLogsContextualActionGroup : ContextualActionGroup
    {
        /// <summary>
        /// The Identifier
        /// </summary>
        public const string Identifier = "{5934BE53-0941-4AEB-8AEE-2C64D5244379}";

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        /// <remarks> 
        /// This GUID needs to be immutable even in newer versions of the SDK so the tasks can track user preferences.
        /// </remarks>
        public override Guid Id
        {
            get
            {
                return new Guid(Identifier);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynergisSupportLogsContextualActionGroup"/> class.
        /// </summary>
        public SynergisSupportLogsContextualActionGroup()
        {
            Name = TLanguage.GetString(Tokens.IDS_SynergisSupportLogsGroupName);
            Icon = Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.CogHand);
        }
    }
}
