// Written from its callers in 039, 043 and 054 (the unit extensions the client knows, by id).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>The client's unit extensions (the plug-ins of a manufacturer's units).</summary>
    public interface IUnitExtensionService
    {
        /// <summary>The extension with this id; null when none is installed.</summary>
        IUnitExtension GetExtension(Guid extensionId);

        /// <summary>The icon of the maker's units (054's enroller shows it beside each unit).</summary>
        System.Windows.Media.ImageSource GetIcon(string manufacturer);

        /// <summary>The extension of this lens type; null when none is installed.</summary>
        Lantedor.Epsilon.ModuleVideo.Views.ICameraLensExtension GetLensExtension(Guid lensTypeId);

        /// <summary>Asks each unit's extension to ping the unit and shows the answers.</summary>
        void Ping(System.Collections.Generic.IList<Guid> units);

        /// <summary>Shows the extensions' simple settings (which makers' units discovery looks for).</summary>
        void ShowSimpleExtensionSettingsControl();
        /// <summary>Pings the units (054's ping contextual action).</summary>
        void Ping(List<Guid> units);

        /// <summary>Runs a network trace to the units (054's network trace contextual action).</summary>
        void NetworkTrace(List<Guid> units);

        /// <summary>The makers whose unit extensions are installed (the initial configuration wizards).</summary>
        IEnumerable<Lantedor.Platform.Interfaces.UnitDiscovery.IManufacturer> Manufacturers { get; }

        /// <summary>Keeps the makers' settings (active makers, discovery credentials).</summary>
        void SaveExtensionSettings();
    }
}
