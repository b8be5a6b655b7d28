// Written from its callers in 054: the conversion settings control the conversion service hands the settings
// dialog (it sits beside the service's contract, which returns it).
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Convert;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    public interface IVideoConversionSettingsCtl
    {
        /// <summary>The conversion options chosen.</summary>
        IVideoConversionOptions Settings { get; }

        void Initialize(IWorkspace workspace);

        /// <summary>Reads the user's last choices from the workspace's options.</summary>
        void LoadSettings();

        /// <summary>Keeps the choices in the workspace's options.</summary>
        void SaveSettings();
    }
}
