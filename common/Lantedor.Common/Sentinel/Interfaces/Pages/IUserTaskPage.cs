// Written from its implementer in 049 (ConfigurationPage).
using System;

namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    /// <summary>A page that can be saved as a user task.</summary>
    public interface IUserTaskPage
    {
        /// <summary>Gets or sets the saved task the page was opened from, or Guid.Empty.</summary>
        Guid UserTask { get; set; }

        /// <summary>Gets the type of the page, which the saved task records.</summary>
        Type TaskType { get; }

        /// <summary>Gets whether the page can be saved under another name.</summary>
        bool CanExecuteSaveAsTask { get; }
    }
}
