// Written from its callers in 043's staging page (export, import and duplicate of staged units).
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.Module.Staging.ViewModels;

namespace Lantedor.IntrusionDetection.Module.Staging.Data
{
    /// <summary>Turns staged units into their saved form and back.</summary>
    internal static class ModelConverter
    {
        /// <summary>The saved form of a staged unit; the settings XML is copied, so the two share nothing.</summary>
        public static StagedUnitSettings Convert(StagedUnitViewModel unit)
        {
            var endPoint = unit.UnitEndPointSettings;
            return new StagedUnitSettings
            {
                StagingName = unit.StagingName,
                UnitName = unit.UnitName,
                DefaultPanelName = unit.DefaultPanelName,
                CreateUnconnected = unit.CreateUnconnected,
                Manufacturer = unit.Manufacturer?.Name,
                Extension = unit.Product == null ? default : unit.Product.Extension,
                ProductName = unit.Product?.ProductName,
                CommunicationType = endPoint == null ? default : endPoint.CommunicationType,
                FromIpAddress = endPoint?.FromIpAddress?.ToString(),
                ToIpAddressLastDigit = endPoint == null ? 0 : endPoint.ToIpAddressLastDigit,
                IsIpRangeEnabled = endPoint != null && endPoint.IsIpRangeEnabled,
                IsIPv6Enabled = endPoint != null && endPoint.IsIPv6Enabled,
                FromCommandPort = endPoint == null ? 0 : endPoint.FromCommandPort,
                ToCommandPort = endPoint == null ? 0 : endPoint.ToCommandPort,
                IsPortRangeEnabled = endPoint != null && endPoint.IsPortRangeEnabled,
                SelectedComPort = endPoint == null ? 0 : endPoint.SelectedComPort,
                EnrollmentSettings = unit.EnrollmentSettings == null ? null : new XElement(unit.EnrollmentSettings),
                StagingSettings = unit.StagingSettings == null ? null : new XElement(unit.StagingSettings),
            };
        }

        /// <summary>
        /// The staged units of the saved forms, each given the manufacturer and product of that name among those the
        /// page lists; a saved unit whose manufacturer or product is not installed here is left out. Null gives none.
        /// </summary>
        public static List<StagedUnitViewModel> BuildIntrusionUnitConfigList(List<StagedUnitSettings> settings, List<ManufacturerItem> manufacturers)
        {
            var units = new List<StagedUnitViewModel>();
            if (settings == null)
                return units;

            foreach (var saved in settings)
            {
                var manufacturer = manufacturers.FirstOrDefault(m => m.Name == saved.Manufacturer);
                var product = manufacturer?.Products.FirstOrDefault(p => p.Equals(new ExtensionProduct(saved.Extension, saved.ProductName)));
                if (product == null)
                    continue;

                var unit = new StagedUnitViewModel(saved.StagingName, manufacturer, product)
                {
                    UnitName = saved.UnitName,
                    DefaultPanelName = saved.DefaultPanelName,
                    CreateUnconnected = saved.CreateUnconnected,
                    EnrollmentSettings = saved.EnrollmentSettings == null ? null : new XElement(saved.EnrollmentSettings),
                    StagingSettings = saved.StagingSettings == null ? null : new XElement(saved.StagingSettings),
                };

                // The capabilities come from the extension installed here (the view model's constructor); the rest is
                // what was saved.
                var endPoint = unit.UnitEndPointSettings;
                IPAddress address;
                endPoint.CommunicationType = saved.CommunicationType;
                endPoint.FromIpAddress = IPAddress.TryParse(saved.FromIpAddress ?? string.Empty, out address) ? address : null;
                endPoint.ToIpAddressLastDigit = saved.ToIpAddressLastDigit;
                endPoint.IsIpRangeEnabled = saved.IsIpRangeEnabled;
                endPoint.IsIPv6Enabled = saved.IsIPv6Enabled;
                endPoint.FromCommandPort = saved.FromCommandPort;
                endPoint.ToCommandPort = saved.ToCommandPort;
                endPoint.IsPortRangeEnabled = saved.IsPortRangeEnabled;
                endPoint.SelectedComPort = saved.SelectedComPort;
                units.Add(unit);
            }

            return units;
        }
    }
}
