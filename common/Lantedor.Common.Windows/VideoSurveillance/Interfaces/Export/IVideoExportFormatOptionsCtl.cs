// Written from its implementations in 054 (the ASF, G64 and MP4 export options controls) and the vault options page
// that saves them.
using System;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Workspace.Options;

namespace Lantedor.VideoSurveillance.Interfaces.Export
{
    /// <summary>The control that edits the options of one video export format.</summary>
    public interface IVideoExportFormatOptionsCtl : IDisposable
    {
        /// <summary>Where the options are stored.</summary>
        IDependencyPropertyContainer PropertiesContainer { get; set; }

        /// <summary>The options edited.</summary>
        IVideoExportFormatOptions FormatOptions { get; }

        /// <summary>Raised when the user changes an option.</summary>
        event EventHandler<ModifiedEventsArgs> Modified;

        /// <summary>False when an option cannot be saved as it is.</summary>
        bool ValidateSettings();

        void LoadUserSetting();

        void SaveUserSetting();
    }
}
