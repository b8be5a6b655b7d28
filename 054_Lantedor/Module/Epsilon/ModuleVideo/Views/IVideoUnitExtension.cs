// Written from its callers in 054 (a video unit maker's extension: its settings of a unit and of a camera, and what
// its units support).
using Lantedor.Platform.Object;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration;

namespace Lantedor.Epsilon.ModuleVideo.Views
{
    public interface IVideoUnitExtension
    {
        /// <summary>The extension's settings of a unit; null when it has none.</summary>
        IUnitSpecificConfiguration UnitSpecificConfiguration { get; }

        /// <summary>The extension's settings of a camera; null when it has none.</summary>
        IVideoSpecificConfiguration VideoSpecificConfiguration { get; }

        /// <summary>Whether a unit with these capabilities (XML) takes a user name, a password.</summary>
        bool IsUsernameSupported(string unitXmlCapabilities);
        bool IsPasswordSupported(string unitXmlCapabilities);

        /// <summary>Whether the unit restarts after its password, IP settings or command port change.</summary>
        bool NeedRebootOnPasswordChange { get; }
        bool NeedRebootOnIpSettingsChange { get; }
        bool NeedRebootOnCommandPortSettingsChange { get; }
    }
}
