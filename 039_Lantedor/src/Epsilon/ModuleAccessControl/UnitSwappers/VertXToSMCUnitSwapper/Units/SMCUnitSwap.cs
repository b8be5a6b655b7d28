/*
 * Builds the SMC side of a unit swap. FillSubUnitWithDevices rebuilds the sub unit list as one
 * block of interfaces, MinInterfaceId to MaxInterfaceId, for each ChannelEnumeration value. It
 * then reads each device's Href from its XML data to get the channel letter, the sub unit id and,
 * depending on device type, a position inside that sub unit. Each device goes into the sub unit
 * that GetSubUnit finds for that interface and channel, and once all devices are placed, every sub
 * unit derives its Type from its device counts. SubUnitsCollection must already be assigned before
 * filling, because the reset clears it rather than creating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Xml;
using Lantedor.Synergis.Common.Enumerations;
using System.Globalization;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units
{
    /// <summary>
    /// Each sub unit here carries a Channel, so the same interface number appears once per channel
    /// value in the list.
    /// </summary>
    public class SMCUnitSwap : AccessControlUnitSwapBaseClass
    {
        private void ResetSubUnitCollection()
        {
            SubUnitsCollection.Clear();
            // Enum.GetValues returns values ordered by their underlying value, so the list is
            // channel-major: with MinInterfaceId 0 and MaxInterfaceId 15, the first 16 entries
            // belong to the lowest channel, the next 16 to the next one, and so on.
            var channels = Enum.GetValues(typeof(ChannelEnumeration));
            foreach (ChannelEnumeration channel in channels)
            {
                for (int i = SubUnitSwap.MinInterfaceId; i <= SubUnitSwap.MaxInterfaceId; ++i)
                {
                    // Every rebuilt sub unit gets its own empty device list, and its Type stays
                    // null until SetType finds enough devices of one kind.
                    var subunit = new SubUnitSwap() { Interface = i, Channel = channel, DevicesCollection = new List<DeviceSwap>() };
                    SubUnitsCollection.Add(subunit);
                }
            }
        }

        /// <summary>
        /// Each call starts from a fresh collection, so devices placed by an earlier call are
        /// discarded.
        /// </summary>
        public void FillSubUnitWithDevices(List<IBODevice> boDevices)
        {
            ResetSubUnitCollection();
            foreach (var device in boDevices)
            {
                // Devices linked to any access point are skipped and never placed.
                if (device.AccessPoint.Any())
                    continue;

                var xmlDocument = new XmlDocument();
                // LoadXml throws on malformed XML, which ends the whole fill before the SetType
                // pass runs for the devices placed so far.
                xmlDocument.LoadXml(device.XmlData);
                // Only the first Href element is used; a device whose XML has none is ignored.
                var path = xmlDocument.GetElementsByTagName("Href");
                if (path.Count > 0)
                {
                    var href = path[0];
                    if (href != null)
                    {
                        var splittedPath = href.InnerText.Split('/');
                        // Segment 6 must be an integer sub unit id and segment 4 the channel
                        // letter; for example, a made-up Href x/x/x/x/B/x/3/x/2 splits into 9
                        // segments, giving channel B and sub unit 3.
                        if (splittedPath.Count() >= 7 && int.TryParse(splittedPath[6], out var subUnitId))
                        {
                            // Anything other than exactly A, B, C or D gives null, and the device
                            // is skipped.
                            var channel = GetChannelTypeFromString(splittedPath[4]);
                            if (channel.HasValue)
                            {
                                var channelType = channel.Value;
                                // An empty index means no position was derived; the device is
                                // still placed, with Position left at its default of 0.
                                var index = string.Empty;

                                switch (device.DeviceType)
                                {
                                    case DeviceType.DoorController:
                                        // Segment 8 holds a one-based number that becomes a
                                        // zero-based position; in the example above, 2 becomes
                                        // position 1, and a missing or non-numeric segment leaves
                                        // the index empty.
                                        if (splittedPath.Count() >= 9)
                                        {
                                            var inputStr = splittedPath[8];
                                            if (!string.IsNullOrWhiteSpace(inputStr) && int.TryParse(inputStr, out var input))
                                                index = (input - 1).ToString(CultureInfo.InvariantCulture);
                                        }
                                        break;
                                    case DeviceType.Input:
                                        // The three named inputs get the fixed positions 99, 98
                                        // and 97, and they are tested before the segment-count
                                        // cases, so they win whatever the path length.
                                        if (href.InnerText.Contains("AcFailure"))
                                            index = "99";
                                        else if (href.InnerText.Contains("BatteryFailure"))
                                            index = "98";
                                        else if (href.InnerText.Contains("TamperSwitch"))
                                            index = "97";
                                        else if (splittedPath.Count() >= 9)
                                        {
                                            if (splittedPath.Count() == 9)
                                            {
                                                // Splitting on 't' takes the text after the first
                                                // 't' of segment 8: Input3 yields Inpu and 3, so
                                                // position 2. A segment with no 't', or with a
                                                // second 't' before the digits, leaves the index
                                                // empty.
                                                var splitted = splittedPath[8].Split('t');
                                                if (splitted.Count() >= 2)
                                                {
                                                    var inputStr = splitted[1];
                                                    if (!string.IsNullOrWhiteSpace(inputStr) && int.TryParse(inputStr, out var input))
                                                        index = (input - 1).ToString(CultureInfo.InvariantCulture);
                                                }
                                            }
                                            else if (splittedPath.Count() == 11)
                                            {
                                                // Eleven-segment paths name a door and a switch:
                                                // door 1 DoorSwitch and RexSwitch map to 0 and 1,
                                                // and door 2's map to 2 and 3. Any other input of
                                                // that length keeps an empty index.
                                                if (href.InnerText.Contains("1/Input/DoorSwitch"))
                                                    index = "0";
                                                else if (href.InnerText.Contains("1/Input/RexSwitch"))
                                                    index = "1";
                                                else if (href.InnerText.Contains("2/Input/DoorSwitch"))
                                                    index = "2";
                                                else if (href.InnerText.Contains("2/Input/RexSwitch"))
                                                    index = "3";
                                            }
                                        }
                                        break;
                                    case DeviceType.Output:
                                        // For eleven segments, segment 8 is a door number and
                                        // segment 10 a relay name. Door 1 DoorStrikeRelay and
                                        // AuxRelay map to 0 and 1, door 2's map to 2 and 3, and
                                        // any other combination leaves the index empty.
                                        if (splittedPath.Count() == 11)
                                        {
                                            if (splittedPath.Count() >= 9)
                                            {
                                                var doorStr = splittedPath[8];
                                                if (!string.IsNullOrWhiteSpace(doorStr) && int.TryParse(doorStr, out var door))
                                                {
                                                    if (splittedPath.Count() >= 11)
                                                    {
                                                        var priority = splittedPath[10];
                                                        if (door == 1 && priority == "DoorStrikeRelay")
                                                            index = "0";
                                                        else if (door == 1 && priority == "AuxRelay")
                                                            index = "1";
                                                        else if (door == 2 && priority == "DoorStrikeRelay")
                                                            index = "2";
                                                        else if (door == 2 && priority == "AuxRelay")
                                                            index = "3";
                                                    }
                                                }
                                            }
                                        }
                                        else if (splittedPath.Count() == 9)
                                        {
                                            // Relay10 to Relay12 are tested before Relay1 because
                                            // Contains("Relay1") would also match them; each
                                            // RelayN maps to N minus 1, so Relay11 becomes 10.
                                            if (href.InnerText.Contains("Relay10"))
                                                index = "9";
                                            else if (href.InnerText.Contains("Relay11"))
                                                index = "10";
                                            else if (href.InnerText.Contains("Relay12"))
                                                index = "11";
                                            else if (href.InnerText.Contains("Relay1"))
                                                index = "0";
                                            else if (href.InnerText.Contains("Relay2"))
                                                index = "1";
                                            else if (href.InnerText.Contains("Relay3"))
                                                index = "2";
                                            else if (href.InnerText.Contains("Relay4"))
                                                index = "3";
                                            else if (href.InnerText.Contains("Relay5"))
                                                index = "4";
                                            else if (href.InnerText.Contains("Relay6"))
                                                index = "5";
                                            else if (href.InnerText.Contains("Relay7"))
                                                index = "6";
                                            else if (href.InnerText.Contains("Relay8"))
                                                index = "7";
                                            else if (href.InnerText.Contains("Relay9"))
                                                index = "8";
                                        }
                                        break;
                                }

                                // Both branches add the device to the same sub unit and differ
                                // only in whether Position is set.
                                if (string.IsNullOrWhiteSpace(index))
                                {
                                    // A sub unit id outside MinInterfaceId to MaxInterfaceId finds
                                    // no sub unit, so the device is dropped without notice.
                                    var subuni = GetSubUnit(subUnitId, channelType);
                                    if (subuni != null && subuni.DevicesCollection != null)
                                        subuni.DevicesCollection.Add(new DeviceSwap()
                                        {
                                            BoDevice = device,
                                            DeviceType = device.DeviceType
                                        });
                                }
                                else
                                {
                                    // The index is only ever set to integer text above, so this
                                    // parse succeeds; a one-based segment value of 0 gives
                                    // position -1.
                                    if (int.TryParse(index, out var idx))
                                    {
                                        var subuni = GetSubUnit(subUnitId, channelType);
                                        if (subuni != null && subuni.DevicesCollection != null)
                                            subuni.DevicesCollection.Add(new DeviceSwap()
                                            {
                                                BoDevice = device,
                                                DeviceType = device.DeviceType,
                                                Position = idx
                                            });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Types are set only after every device is placed, because GetSubUnitType counts
            // devices per type; a sub unit that meets none of its thresholds keeps a null Type.
            foreach (var subunit in SubUnitsCollection)
            {
                subunit.SetType();
            }
        }

        /// <summary>
        /// Get a subunit from the interface id and the channel.
        /// </summary>
        /// <param name="interfaceId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public SubUnitSwap GetSubUnit(int interfaceId, ChannelEnumeration channel)
        {
            // Linear scan that returns the first entry matching both the interface and the
            // channel, or null if none does.
            foreach (var subunit in this.SubUnitsCollection)
            {
                if (subunit.Interface == interfaceId && subunit.Channel == channel)
                    return subunit;
            }
            return null;
        }

        /// <summary>
        /// Returns the channel enumation from a string A, B, C, D.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static ChannelEnumeration? GetChannelTypeFromString(string channel)
        {
            // Matching is exact and case-sensitive, so a lowercase letter or any longer string
            // returns null.
            switch (channel)
            {
                case "A":
                    return ChannelEnumeration.A;
                case "B":
                    return ChannelEnumeration.B;
                case "C":
                    return ChannelEnumeration.C;
                case "D":
                    return ChannelEnumeration.D;
                default:
                    return null;
            }
        }
    }
}
