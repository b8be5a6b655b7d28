// Written from its callers in 054 (the camera hardware page edits a video unit extension's settings of one camera).
using System;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration
{
    /// <summary>A video unit extension's settings of one camera (its encoder's XML), beside its unit's XML.</summary>
    public interface IVideoSpecificConfiguration : IUnitExtensionConfiguration
    {
        Guid CameraGuid { get; set; }
        string SpecificCapabilitiesXml { get; set; }
        string UnitXmlConfig { get; set; }

        /// <summary>Saves what the extension keeps outside the encoder's XML; false cancels the page's save.</summary>
        bool SaveSpecificConfiguration();
    }
}
