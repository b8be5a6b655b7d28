/*
 * Builds display text for a device's reader type and its input contact type. Both methods load the
 * device's interface module and its physical parent unit through the proxy's entity manager, then
 * check whether the module subtype is one of the Mercury interface types. For Mercury devices the
 * text comes from vendor-specific XML deserialized from the device extension's descriptor.
 * Otherwise it comes from generic device fields, and missing data falls back to fixed localized
 * strings.
 */
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Common.Controls.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Helper for access control device to get reader type in string form.
    /// </summary>
    public static class AccessControlDeviceHelper
    {
        /// <summary>
        /// Casts each Mercury interface type to int so it can be compared with the int-cast
        /// SubType. A new list is built on every access.
        /// </summary>
        public static IList<int> MercuryInterfaceValues
        {
            get
            {
                return AccessControlInterfaceTypeHelper.MercuryInterfaceTypes.Select(accessControlInterfaceType => (int)accessControlInterfaceType).ToList();
            }
        }

        /// <summary>
        /// Get the string representation of the reader type
        /// </summary>
        /// <param name="proxy">The datastore proxy</param>
        /// <param name="boDevice">The reader device.</param>
        /// <returns>String representation</returns>
        public static string GetReaderType(IDatastoreProxy proxy, IBODevice boDevice)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            Guard.ArgumentNotNull(boDevice, "boDevice");
            IBOInterfaceModule interfaceModule = proxy.EntityManager.GetEntity<IBOInterfaceModule>(boDevice.InterfaceModule);
            IBOAccessControlUnit unit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDevice.PhysicalParent);
            // If either entity lookup returns null or the subtype is not a Mercury type, the else
            // branch formats the device's own ReaderType instead.
            if (interfaceModule != null && unit != null && MercuryInterfaceValues.Contains((int)interfaceModule.SubType))
            {
                // The parent unit's ExtensionType selects how the device's XmlData is parsed into
                // an IReader, so the unit lookup must succeed first.
                IReader reader = DeviceExtensionManager.Instance.GetReader(unit.ExtensionType, boDevice.XmlData);
                if (reader != null && !string.IsNullOrWhiteSpace(reader.SpecificXmlInfo))
                {
                    MercuryReaderSpecificXml mercuryReaderSpecificXml = MercuryReaderSpecificXml.Deserialize(reader.SpecificXmlInfo);
                    if (mercuryReaderSpecificXml != null)
                    {
                        return EnumToTextConverter.ConvertEnumToText(mercuryReaderSpecificXml.MercuryReaderType, true);
                    }
                }
                // Reached when the reader, its specific XML or its deserialized form is missing. A
                // Mercury device never falls through to the generic ReaderType text.
                return TLanguage.GetString(1716);
            }
            else
            {
                return EnumToTextConverter.ConvertEnumToText(boDevice.ReaderType, false);
            }
        }

        public static string GetInputContactType(IDatastoreProxy proxy, IBODevice boDevice)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            Guard.ArgumentNotNull(boDevice, "boDevice");
            IBOInterfaceModule interfaceModule = proxy.EntityManager.GetEntity<IBOInterfaceModule>(boDevice.InterfaceModule);
            //get unit
            IBOAccessControlUnit unit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDevice.PhysicalParent);
            // Only units whose ExtensionType is 8 or 10 have their input parsed. Any other type,
            // or a missing unit, returns the fallback string at the end.
            if (unit != null && (unit.ExtensionType == 8 || unit.ExtensionType == 10))
            {
                IInput input = DeviceExtensionManager.Instance.GetInput(unit.ExtensionType, boDevice.XmlData);
                if (input != null)
                {
                    // The Mercury path applies only to Door devices. A Mercury Output skips it and
                    // gets the generic format below.
                    if (interfaceModule != null && MercuryInterfaceValues.Contains((int)interfaceModule.SubType) && boDevice.DeviceType == DeviceType.Door)
                    {
                        // If the input does not implement ISMCInputDescriptor, the as cast yields
                        // null and the method returns the fallback string 832.
                        var mercuryInput = input as ISMCInputDescriptor;
                        if (mercuryInput != null && !string.IsNullOrWhiteSpace(mercuryInput.SpecificXmlInfo))
                        {
                            MercuryInputSpecificXml mercuryInputSpecificXml = MercuryInputSpecificXml.Deserialize(mercuryInput.SpecificXmlInfo);
                            if (mercuryInputSpecificXml != null)
                            {
                                return EnumToTextConverter.ConvertEnumToText(mercuryInputSpecificXml.MercuryContactType, true);
                            }
                        }
                        return TLanguage.GetString(832);
                    }
                    // Any DeviceType other than Output or Door gets no formatted text and reaches
                    // the final fallback.
                    if (boDevice.DeviceType == DeviceType.Output || boDevice.DeviceType == DeviceType.Door)
                    {
                        bool normallyOpen = input.NormallyOpen;
                        var supervised = input.Supervised;
                        // Produces "first/second": string 575 if NormallyOpen, else 574. Then 1647
                        // for Supervised, 1646 for NotSupervised, or 1648 for any other
                        // ESupervisedInput value. For example, a normally open, unsupervised input
                        // gives string 575, a slash, then string 1646.
                        return string.Format("{0}/{1}", normallyOpen ? TLanguage.GetString(575) : TLanguage.GetString(574), ((supervised == ESupervisedInput.Supervised) ? TLanguage.GetString(1647) : ((supervised == (ESupervisedInput.NotSupervised)) ? TLanguage.GetString(1646) : TLanguage.GetString(1648))));
                    }
                }
            }
            // This is the same text the Mercury branch returns when its XML is unavailable.
            return TLanguage.GetString(832);
        }
    }
}
