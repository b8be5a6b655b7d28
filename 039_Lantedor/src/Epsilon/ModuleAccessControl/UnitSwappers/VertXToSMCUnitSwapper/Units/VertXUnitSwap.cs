/*
 * Builds the VertX side of a unit swap. FillSubUnitWithDevices resets the list to 32 sub units
 * with interfaces 0 to 31 and no channel. It then reads each device's XML data for its InterfaceID
 * and, depending on device type, a position, and adds the device to the matching sub unit. After
 * all devices are placed, each sub unit sets its Type from its device counts. SubUnitsCollection
 * must be assigned beforehand, since the reset clears it rather than creating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Xml;
using System.Globalization;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units
{
    public class VertXUnitSwap : AccessControlUnitSwapBaseClass
    {
        private void ResetCollection()
        {
            SubUnitsCollection.Clear();
            // The upper bound is fixed at 31 rather than MaxInterfaceId, giving two blocks of 16
            // that the base class reads as channel A for interfaces below 16 and channel B above.
            for (int i = SubUnitSwap.MinInterfaceId; i <= 31; ++i)
            {
                var subunit = new SubUnitSwap() { Interface = i, DevicesCollection = new List<DeviceSwap>() };
                SubUnitsCollection.Add(subunit);
            }
        }

        private SubUnitSwap GetSubUnit(int interfaceId)
        {
            // Returns null for an id with no entry, such as a negative InterfaceID.
            return SubUnitsCollection.FirstOrDefault(subUnit => subUnit.Interface == interfaceId);
        }

        /// <summary>
        /// Replaces any earlier contents; devices with access points are not filtered out here.
        /// </summary>
        public void FillSubUnitWithDevices(List<IBODevice> boDevices)
        {
            ResetCollection();
            foreach (var device in boDevices)
            {
                var xmlDocument = new XmlDocument();
                // Malformed XML throws and ends the fill before SetType runs.
                xmlDocument.LoadXml(device.XmlData);
                var path = xmlDocument.GetElementsByTagName("InterfaceID");
                if (path.Count > 0)
                {
                    var index = path[0].InnerText;
                    // Devices without a numeric InterfaceID, or with one above 31, are ignored.
                    if (!string.IsNullOrWhiteSpace(index) && int.TryParse(index, out var subUnitIndex))
                    {
                        if (subUnitIndex > 31)
                            continue;

                        var subUnit = GetSubUnit(subUnitIndex);
                        if (subUnit == null)
                            continue;

                        string idx = string.Empty;
                        switch (device.DeviceType)
                        {
                            case DeviceType.DoorController: //index = 0-15
                                // The reader position text is used as it is; if it is not an
                                // integer, the final parse fails and the device is not added at
                                // all.
                                path = xmlDocument.GetElementsByTagName("ReaderPosition");
                                if (path.Count > 0)
                                    idx = path[0].InnerText;
                                break;
                            case DeviceType.Input:
                                // These inputs are recognised by PhysicalName and get the fixed
                                // positions 99, 98 and 97 before any XML lookup.
                                if (device.PhysicalName.Contains("AC Fail"))
                                    idx = "99";
                                else if (device.PhysicalName.Contains("Bat Fail"))
                                    idx = "98";
                                else if (device.PhysicalName.Contains("Tamper"))
                                    idx = "97";
                                else
                                {
                                    path = xmlDocument.GetElementsByTagName("Input"); //index = 0-3, 0-7
                                    if (path.Count >= 2)
                                    {

                                        // The second Input element supplies the raw number; a
                                        // non-numeric value reaches the final parse, fails it and
                                        // drops the device.
                                        idx = path[1].InnerText;
                                        if (int.TryParse(idx, out var rawIndex))
                                        {
                                            if (rawIndex < 16)
                                            {
                                                // Only 4, 8, 10, 12 and 14 are remapped: 4 and 8
                                                // become 1, 10 becomes 3, 12 becomes 0 and 14
                                                // becomes 2. Other values below 16 stay as they are.
                                                switch (idx)//V1000 Level 2 reader
                                                {
                                                    case "4":
                                                    case "8":
                                                        idx = "1";
                                                        break;
                                                    case "10":
                                                        idx = "3";
                                                        break;
                                                    case "12":
                                                    case "14":
                                                        idx = (rawIndex - 12).ToString(CultureInfo.InvariantCulture);
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Integer division halves the raw number before
                                                // subtracting 8, so 16 or 17 give 0 and 22 gives 3.
                                                idx = (((rawIndex) / 2) - 8).ToString(CultureInfo.InvariantCulture); //V200
                                            }
                                        }
                                    }
                                }
                                break;
                            case DeviceType.Output: //index = 0-1
                                path = xmlDocument.GetElementsByTagName("FunctionCode");
                                if (path.Count > 0)
                                {
                                    //Function = 16 for RLY1, 17 for RLY2, 
                                    idx = path[0].InnerText;
                                    var vertx = xmlDocument.GetElementsByTagName("BoardType");
                                    // The board type comparison ignores case. On other boards, or
                                    // for other codes, the function code itself becomes the
                                    // position, so 16 stays 16.
                                    if (vertx.Count > 0 && vertx[0].InnerText.ToLower() == "v100")
                                    {
                                        switch (idx)
                                        {
                                            case "16":
                                                idx = "2";
                                                break;
                                            case "17":
                                                idx = "3";
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                        // No position was derived, so the device is added with Position at its
                        // default of 0.
                        if (string.IsNullOrWhiteSpace(idx))
                        {
                            subUnit.DevicesCollection.Add(new DeviceSwap()
                            {
                                BoDevice = device,
                                DeviceType = device.DeviceType
                            });
                        }
                        else
                        {
                            if (int.TryParse(idx, out var deviceIndex))
                            {
                                subUnit.DevicesCollection.Add(new DeviceSwap()
                                {
                                    BoDevice = device,
                                    DeviceType = device.DeviceType,
                                    Position = deviceIndex
                                });
                            }
                        }
                    }
                }
            }
            // Types are set only after all devices are in place, because they depend on per-type
            // device counts.
            foreach (var subunit in SubUnitsCollection)
            {
                subunit.SetType();
            }
        }
    }
}
