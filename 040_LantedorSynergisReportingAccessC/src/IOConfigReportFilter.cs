using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.PlatformInterface.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;
using System.Collections.Generic;
using System.Xml.Serialization;
using Windows = Lantedor.Synergis.Windows;
using Strings = Lantedor.Synergis.Windows.Resources.Strings;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// The filter of report. It corresponds to the dialog filter shown when creating a new <see cref="IOConfigReport"/>.
    /// It contains all the choices the operator made in the dialog.
    /// </summary>
    [XmlRoot]
    public class IOConfigReportFilter : ProxyReportFilter
    {
        /// <summary>
        /// The filter for the <see cref="IOConfigReport"/> class.
        /// </summary>
        [ReportFilter(631, false, typeof(EntityFilter),
                      new object[] { typeof(IODevicesFilterConfig) })]
        [DefaultFilter]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Devices { get; set; }

        /// <summary>
        /// Overrides the filter for the <see cref="IOConfigReport"/> class.
        /// </summary>
        [ReportFilter(  2004,
                        false,
                        typeof(EntityFilter),
                        new object[] { EntityType.AccessPointGroup, EntityType.Door, EntityType.ElevatorGroup })]
        [XmlElement(IsNullable = true)]
        public EntityCriteria AccessPointGroups { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IOConfigReportFilter"/> class.
        /// </summary>
        public IOConfigReportFilter()
        {
            // Both filters start unset, so a new report runs without device or group restrictions
            // until the operator chooses some.
            AccessPointGroups = null;
            Devices = null;
        }

        private sealed class IODevicesFilterConfig : EntityFilterConfig
        {
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    var types = new EntityTypeCollection();
                    // Only the input, output and reader subtypes of Device are offered by the
                    // filter.
                    types.Add(EntityType.Device, new byte[]
                        {
                            (byte)DeviceType.Input,
                            (byte)DeviceType.Output,
                            (byte)DeviceType.Reader
                        });

                    return types;
                }
            }

            /// <summary>
            /// Units and interface modules can also be picked; GetDevices in IOConfigReport expands
            /// them into their devices.
            /// </summary>
            public override IList<EntityType> SelectableEntityTypes =>
                new List<EntityType>
                    {
                        EntityType.Device, EntityType.InterfaceModule, EntityType.Unit
                    };
        }
    }

}
