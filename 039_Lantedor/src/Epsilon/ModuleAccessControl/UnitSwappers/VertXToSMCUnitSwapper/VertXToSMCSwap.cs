/*
 * Moves an access-control unit's configuration onto a replacement unit by rewriting devices,
 * access points, zones, areas, roles and event-to-action entries that point at the old unit or its
 * devices. SetUnitsInformation must run first: it loads both units' devices into sub-unit models,
 * gathers reader access points, splits the old unit's sub-units into side A and side B, and
 * reports compatibility. CheckMatchingChannel proposes a new-unit channel for each side.
 * CompleteSwap applies the chosen channels through SaveMapping, whose helpers resolve devices by
 * interface, channel, position and type through GetSmcDeviceGuid. Changes are saved with
 * SafeUpdateDS on the shared Proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units;
using Lantedor.Sentinel.Common.DataSet.Event2ActionQuery;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.ReportQuery;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper
{
    public class VertXToSMCSwap
    {
        /// <summary>
        /// Model of the old unit; null until SetUnitsInformation runs, and every mapping helper
        /// reads its sub-units.
        /// </summary>
        public VertXUnitSwap VertXUnit { get; set; }
        /// <summary>
        /// Model of the replacement unit that GetSmcDeviceGuid searches; also null until
        /// SetUnitsInformation runs.
        /// </summary>
        public SMCUnitSwap SMCUnit { get; set; }
        /// <summary>
        /// Sub-units of the old unit with interface 0–15, filled by SetUnitsInformation.
        /// </summary>
        public List<SubUnitSwap> VertXUnitsSideA { get; set; }
        /// <summary>
        /// Sub-units with interface 16–31; sub-units with interface 32 or above land in neither
        /// side list.
        /// </summary>
        public List<SubUnitSwap> VertXUnitsSideB { get; set; }
        /// <summary>
        /// Every reader and cardholder-reader access point in the datastore, not only those on
        /// these two units; helpers search it by device guid.
        /// </summary>
        public List<IBOAccessPoint> AccessPointsCollection { get; set; }
        /// <summary>
        /// Set by CheckMatchingChannel to the last candidate it found, then overwritten in
        /// CompleteSwap with the parsed user choice.
        /// </summary>
        public ChannelEnumeration? ChannelMatchingToVertXA { get; set; }
        public ChannelEnumeration? ChannelMatchingToVertXB { get; set; }
        public IDatastoreProxy Proxy { get; set; }
        /// <summary>
        /// Candidate new-unit channels gathered by CheckMatchingChannel; cleared at the start of
        /// each call.
        /// </summary>
        public List<ChannelEnumeration> ChannelForA { get; set; }
        public List<ChannelEnumeration> ChannelForB { get; set; }

        /// <summary>
        /// The lists start empty so SetUnitsInformation and the helpers can add to and enumerate
        /// them without null checks.
        /// </summary>
        public VertXToSMCSwap()
        {
            ChannelForA = new List<ChannelEnumeration>();
            ChannelForB = new List<ChannelEnumeration>();
            VertXUnitsSideA = new List<SubUnitSwap>();
            VertXUnitsSideB = new List<SubUnitSwap>();
            AccessPointsCollection = new List<IBOAccessPoint>();
        }

        /// <summary>
        /// Loads both units and returns whether the new unit offers a channel for each populated
        /// side of the old one. Proxy is stored first because the check and prefetches below read
        /// it. Access points are loaded before CheckDevicesThatCannotBeSwapped because that check
        /// looks devices up among them.
        /// </summary>
        public bool SetUnitsInformation(IBOAccessControlUnit vertXUnit, IBOAccessControlUnit smcUnit, IDatastoreProxy proxy)
        {
            Proxy = proxy;

            // One query carries two entity types, so readers and cardholder readers are collected
            // in a single pass.
            var queryReaders = new EntityTypeQuery();
            var queryTypeReaders = new EntityTypeQueryData(EntityType.Reader);
            var queryTypeCredentialReaders = new EntityTypeQueryData(EntityType.CardholderReader);
            queryReaders.QueryTypeData.Add(queryTypeCredentialReaders);
            queryReaders.QueryTypeData.Add(queryTypeReaders);
            ShowQueryResults(queryReaders, proxy);
            var listVertXDevices = new List<IBODevice>();
            // Device guids that do not resolve to an IBODevice are dropped, so a stale guid on the
            // unit never becomes a null entry in a sub-unit.
            listVertXDevices.AddRange(((IBOSupportDevices)vertXUnit).Devices
                .Select(guidDevice => proxy.EntityManager.GetEntity<IBODevice>(guidDevice)).Where(boDevice => boDevice != null));

            var listSmcDevices = new List<IBODevice>();
            listSmcDevices.AddRange(((IBOSupportDevices) smcUnit).Devices
                .Select(guidDevice => proxy.EntityManager.GetEntity<IBODevice>(guidDevice))
                .Where(boDevice => boDevice != null));

            // Only warns the user; it neither stops the swap nor affects the return value.
            CheckDevicesThatCannotBeSwapped(vertXUnit);

            var vertXUnitToSwap = new VertXUnitSwap
            {
                SubUnitsCollection = new List<SubUnitSwap>(),
                Guid = vertXUnit.EntityGuid
            };

            var listGuid = listVertXDevices.Select(listVertXDevice => listVertXDevice.EntityGuid).ToList();
            // Devices are prefetched together with their children ahead of FillSubUnitWithDevices.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, listGuid, EntityType.Device,
                (ValidFlags.Entity | ValidFlags.Children));

            vertXUnitToSwap.FillSubUnitWithDevices(listVertXDevices);
            VertXUnit = vertXUnitToSwap;

            var smcUnitToSwap = new SMCUnitSwap
            {
                SubUnitsCollection = new List<SubUnitSwap>(),
                Guid = smcUnit.EntityGuid
            };

            var listGuid2 = listSmcDevices.Select(listSmcDevice => listSmcDevice.EntityGuid).ToList();
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, listGuid2, EntityType.Device,
                (ValidFlags.Entity | ValidFlags.Children));

            smcUnitToSwap.FillSubUnitWithDevices(listSmcDevices);
            SMCUnit = smcUnitToSwap;

            // The interface number decides the side: 0–15 is side A and 16–31 is side B. For
            // example, interface 3 goes to A and 18 goes to B, while interface 40 is added to
            // neither list.
            foreach (var subUnitSwap in VertXUnit.SubUnitsCollection)
            {
                if (subUnitSwap.Interface < 16)
                {
                    VertXUnitsSideA.Add(subUnitSwap);
                }

                else if (subUnitSwap.Interface < 32)
                {
                    VertXUnitsSideB.Add(subUnitSwap);
                }
            }

            // Compatibility is judged only from the sub-unit models just built.
            return SmcIsCompatible();
        }

        /// <summary>
        /// Applies the user's channel choices. Each non-blank string is parsed, and SaveMapping
        /// runs for that side only when parsing yields a channel, with side A mapped before side B.
        /// The final SafeUpdateDS runs only if a side reported a change. It also saves what the
        /// helpers changed without saving, such as zone formulas, access-point groups and repointed
        /// access points.
        /// </summary>
        public void CompleteSwap(string channelForA, string channelForB)
        {
            var hasUpdateOccurred = false;

            if (!string.IsNullOrWhiteSpace(channelForA))
            {
                // A null parse result skips this side and leaves the property null.
                ChannelMatchingToVertXA = SMCUnitSwap.GetChannelTypeFromString(channelForA);
                if (ChannelMatchingToVertXA != null)
                {
                    if (SaveMapping(ChannelEnumeration.A, ChannelMatchingToVertXA.Value))
                    {
                        hasUpdateOccurred = true;
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(channelForB))
            {
                ChannelMatchingToVertXB = SMCUnitSwap.GetChannelTypeFromString(channelForB);
                if (ChannelMatchingToVertXB != null)
                {
                    if (SaveMapping(ChannelEnumeration.B, ChannelMatchingToVertXB.Value))
                    {
                        hasUpdateOccurred = true;
                    }
                }
            }

            if (hasUpdateOccurred)
            {
                // Proxy has no null check here, so SetUnitsInformation must have run first.
                Proxy.EntityManager.SafeUpdateDS();
            }
        }

        /// <summary>
        /// Tests every pairing of old side A and side B with the four new-unit channels and records
        /// the pairings TryAutoComplete accepts. It returns true only when neither side has more
        /// than one candidate and at least one side has exactly one. For example, A fitting only C
        /// with B fitting none returns true with ChannelMatchingToVertXA set to C. A fitting both B
        /// and D returns false.
        /// </summary>
        public bool CheckMatchingChannel()
        {
            // Clearing stops candidates from an earlier call from piling up.
            ChannelForA.Clear();
            ChannelForB.Clear();

            var countMatchesFoundForA = 0;
            var countMatchesFoundForB = 0;

            // Each accepted pairing overwrites ChannelMatchingToVertXA, so with several candidates
            // the property ends on the last one tried, in the order A, B, C, D.
            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.A, ChannelEnumeration.A, SMCUnit, VertXUnit))
            {
                ChannelForA.Add(ChannelEnumeration.A);
                ChannelMatchingToVertXA = ChannelEnumeration.A;
                countMatchesFoundForA++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.A, ChannelEnumeration.B, SMCUnit, VertXUnit))
            {
                ChannelForA.Add(ChannelEnumeration.B);
                ChannelMatchingToVertXA = ChannelEnumeration.B;
                countMatchesFoundForA++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.A, ChannelEnumeration.C, SMCUnit, VertXUnit))
            {
                ChannelForA.Add(ChannelEnumeration.C);
                ChannelMatchingToVertXA = ChannelEnumeration.C;
                countMatchesFoundForA++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.A, ChannelEnumeration.D, SMCUnit, VertXUnit))
            {
                ChannelForA.Add(ChannelEnumeration.D);
                ChannelMatchingToVertXA = ChannelEnumeration.D;
                countMatchesFoundForA++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.B, ChannelEnumeration.A, SMCUnit, VertXUnit))
            {
                ChannelForB.Add(ChannelEnumeration.A);
                ChannelMatchingToVertXB = ChannelEnumeration.A;
                countMatchesFoundForB++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.B, ChannelEnumeration.B, SMCUnit, VertXUnit))
            {
                ChannelForB.Add(ChannelEnumeration.B);
                ChannelMatchingToVertXB = ChannelEnumeration.B;
                countMatchesFoundForB++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.B, ChannelEnumeration.C, SMCUnit, VertXUnit))
            {
                ChannelForB.Add(ChannelEnumeration.C);
                ChannelMatchingToVertXB = ChannelEnumeration.C;
                countMatchesFoundForB++;
            }

            if (AccessControlUnitSwapBaseClass.TryAutoComplete(ChannelEnumeration.B, ChannelEnumeration.D, SMCUnit, VertXUnit))
            {
                ChannelForB.Add(ChannelEnumeration.D);
                ChannelMatchingToVertXB = ChannelEnumeration.D;
                countMatchesFoundForB++;
            }

            // More than one candidate on either side is ambiguous and cannot be completed
            // automatically.
            if (countMatchesFoundForA > 1 || countMatchesFoundForB > 1)
            {
                return false;
            }

            // Neither side found any candidate.
            if (countMatchesFoundForA == 0 && countMatchesFoundForB == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Map the unit according to the chosen channel for A and B
        /// </summary>
        /// <param name="v1000Channel"></param>
        /// <param name="smcChannel"></param>
        private bool SaveMapping(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            // Nothing can be mapped before SetUnitsInformation has built both unit models.
            if (SMCUnit == null || VertXUnit == null)
            {
                return false;
            }

            // TryAutoComplete must accept the pairing again here, so a typed channel that does not
            // fit is ignored and reported as no change.
            if (!AccessControlUnitSwapBaseClass.TryAutoComplete(v1000Channel, smcChannel, SMCUnit, VertXUnit))
            {
                return false;
            }

            // Each update runs on its own; none short-circuits the next, and the result is true if
            // any of them changed something. The three group updates do not depend on the channel
            // arguments and run on both the side A and side B calls.
            var hasUpdateOccured = UpdatePreferredUnit(EntityType.AccessPoint);
            if (UpdatePreferredUnit(EntityType.Zone))
            {
                hasUpdateOccured = true;
            }
            if (UpdatePreferredUnit(EntityType.Elevator))
            {
                hasUpdateOccured = true;
            }
            if (UpdateInterlockArea(v1000Channel,smcChannel))
            {
                hasUpdateOccured = true;
            }
            if (UpdateEvent2Action(v1000Channel,smcChannel))
            {
                hasUpdateOccured = true;
            }
            if(UpdateAccessPoint(v1000Channel,smcChannel))
            {
                hasUpdateOccured = true;
            }
            if (UpdateZoneArmingDevicesAndFormula(v1000Channel, smcChannel))
            {
                hasUpdateOccured = true;
            }
            if (UpdateUserHotActions(v1000Channel, smcChannel))
            {
                hasUpdateOccured = true;
            }
            return hasUpdateOccured;
        }

        /// <summary>
        /// Translates one old-unit device guid into the guid of the new-unit device at the same
        /// interface, position and type on smcChannel. Callers treat a Guid.Empty result as "leave
        /// unchanged". That result comes back for a device not on v1000Channel, an interface or
        /// position of -1, a missing type, or a device with no counterpart.
        /// </summary>
        private Guid GetReplaceDeviceFromHidToSmc(Guid hidDevice, ChannelEnumeration v1000Channel,
            ChannelEnumeration smcChannel)
        {
            var hidDeviceGuid = VertXUnit.GetChannelForDeviceGuid(hidDevice);
            if (hidDeviceGuid == v1000Channel)
            {
                var vertXDeviceInterface = VertXUnit.GetInterfaceForDeviceGuid(hidDevice);
                if (vertXDeviceInterface == -1)
                {
                    return Guid.Empty;
                }
                var vertXDevicePosition = VertXUnit.GetPositionForDeviceGuid(hidDevice);
                if (vertXDevicePosition == -1)
                {
                    return Guid.Empty;
                }
                var vertXDeviceType = VertXUnit.GetDeviceTypeForDeviceGuid(hidDevice);
                if (vertXDeviceType != null)
                {
                    var smcDevice = GetSmcDeviceGuid(vertXDeviceInterface, smcChannel, vertXDevicePosition, vertXDeviceType);
                    if (smcDevice != null)
                    {
                        return smcDevice.EntityGuid;
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Rewrites references to old-unit devices inside the XmlData of every Roles entity that
        /// loads as an IBOUser. The match is plain, case-sensitive text on each device's lowercase
        /// hyphenated guid, so a guid stored in any other form is not found. Each changed user is
        /// saved immediately.
        /// </summary>
        private bool UpdateUserHotActions(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            var queryRoles = new EntityTypeQuery();
            var queryTypeRoles = new EntityTypeQueryData(EntityType.Roles);
            queryRoles.QueryTypeData.Add(queryTypeRoles);
            // Every Roles entity in the datastore is examined, not only those known to use this
            // unit.
            var results = Proxy.EntityManager.ExecuteEntityQuery(queryRoles);
            var usersGuid = results.Results;
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, usersGuid, EntityType.Roles, ValidFlags.Entity);
            // Entities that are not IBOUser or that have blank XmlData are skipped; if none
            // remain, the method reports no change.
            var users = usersGuid.Select(guid => Proxy.EntityManager.GetEntity<IBOUser>(guid))
                .Where(user => user != null && !string.IsNullOrWhiteSpace(user.XmlData)).ToList();
            if (!users.Any())
            {
                return false;
            }
            var isChange = false;
            foreach (var boUser in users)
            {
                var wasChange = false;
                var modifiedXmlData = boUser.XmlData;

                // Devices on both sides are scanned, but GetReplaceDeviceFromHidToSmc returns
                // Guid.Empty for devices not on v1000Channel, so only the side being mapped is
                // rewritten.
                foreach (var subUnit in VertXUnit.SubUnitsCollection)
                {
                    foreach (var deviceImageAndSchedule in subUnit.DevicesCollection)
                    {
                        if (modifiedXmlData.Contains(deviceImageAndSchedule.BoDevice.EntityGuid.ToString().ToLower()))
                        {
                            var guidDeviceToInsert = GetReplaceDeviceFromHidToSmc(deviceImageAndSchedule.BoDevice.EntityGuid,
                                v1000Channel, smcChannel);
                            if (guidDeviceToInsert != Guid.Empty)
                            {
                                // Replace swaps every occurrence of the guid in the XML, not just
                                // the first.
                                modifiedXmlData = modifiedXmlData.Replace(deviceImageAndSchedule.BoDevice.EntityGuid.ToString().ToLower(), guidDeviceToInsert.ToString().ToLower());
                                wasChange = true;
                            }
                        }
                    }
                }
                if (wasChange)
                {
                    boUser.XmlData = modifiedXmlData;
                    isChange = true;
                    Proxy.EntityManager.SafeUpdateDS();
                }
            }

            return isChange;
        }

        /// <summary>
        /// Updates each zone's countdown sounder, arming input and formula when they refer to a
        /// device on the side being mapped. The sounder and input changes are saved at once.
        /// Formula changes are only flagged here and reach the datastore through the SafeUpdateDS
        /// in CompleteSwap.
        /// </summary>
        private bool UpdateZoneArmingDevicesAndFormula(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            bool hasUpdateOccured = false;
            var queryZone = new EntityTypeQuery();
            var queryTypeZone = new EntityTypeQueryData(EntityType.Zone);
            queryZone.QueryTypeData.Add(queryTypeZone);
            var results = Proxy.EntityManager.ExecuteEntityQuery(queryZone);
            // Loads base, entity, member and behavior data for all zones in one query before they
            // are read one by one.
            this.GetDevicesData(results.Results, EntityType.Zone);
            var zonesBos =
                results.Results.Select(guid => Proxy.EntityManager.GetEntity<IBOZone>(guid))
                    .Where(unit => unit != null)
                    .ToList();
            if (zonesBos.Count > 0)
            {
                foreach (var zone in zonesBos)
                {
                    // A Guid.Empty result means the current sounder is not a mapped old-unit
                    // device, so the field is kept.
                    Guid countDownGuid = GetReplaceDeviceFromHidToSmc(zone.CountDownSounder, v1000Channel, smcChannel);
                    if (countDownGuid != Guid.Empty)
                    {
                        zone.CountDownSounder = countDownGuid;
                        hasUpdateOccured = true;
                        Proxy.EntityManager.SafeUpdateDS();
                    }
                    Guid armingInputGuid = GetReplaceDeviceFromHidToSmc(zone.ArmingInput, v1000Channel, smcChannel);
                    if (armingInputGuid != Guid.Empty)
                    {
                        zone.ArmingInput = armingInputGuid;
                        hasUpdateOccured = true;
                        Proxy.EntityManager.SafeUpdateDS();
                    }

                    //Check if the formula contains device with old V1000 distinctly
                    if (!string.IsNullOrWhiteSpace(zone.ZoneFormula))
                    {
                        // Each parenthesised piece of the formula is a candidate device guid. For
                        // example, "(id1) AND (id2)" yields "id1" and "id2". Pieces that do not
                        // parse as a Guid become Guid.Empty and are skipped below.
                        var guidExtracted = GetSubStrings(zone.ZoneFormula, "(", ")");
                        var enumerable = guidExtracted as string[] ?? guidExtracted.ToArray();
                        if (guidExtracted != null && enumerable.Any())
                        {
                            var modifiedFormula = string.Copy(zone.ZoneFormula);
                            var interfaceModule = Guid.Empty;
                            var formulaChanged = false;
                            foreach (var guidString in enumerable)
                            {
                                Guid guidOfDevice;
                                try
                                {
                                    // The Guid constructor accepts several textual forms, and a
                                    // parse failure is caught so one bad piece does not abort the
                                    // whole zone.
                                    guidOfDevice = new Guid(guidString);
                                }
                                catch (Exception)
                                {
                                    guidOfDevice = Guid.Empty;
                                }
                                var guidToInsert = GetReplaceDeviceFromHidToSmc(guidOfDevice, v1000Channel, smcChannel);

                                if (guidOfDevice != Guid.Empty && guidToInsert != Guid.Empty)
                                {
                                    // The new guid is written in "N" form (32 digits, no hyphens)
                                    // whatever form the old piece used. Replace swaps every
                                    // occurrence of the old text in the formula.
                                    var guidFomratted = guidToInsert.ToString("N");
                                    modifiedFormula = modifiedFormula.Replace(guidString, guidFomratted);

                                    if (interfaceModule == Guid.Empty)
                                    {
                                        //If there is alreay an interface out, we won't replace it, cause It wouldn't needed, even if we have multiple devices in the formula
                                        var device = Proxy.EntityManager.GetEntity<IBODevice>(guidToInsert);
                                        if (device != null)
                                        {
                                            interfaceModule = device.InterfaceModule;
                                        }
                                    }

                                    formulaChanged = true;
                                    hasUpdateOccured = true;
                                }
                            }

                            // Only a zone whose own formula had a replaced guid takes the new
                            // formula and interface module.
                            if (formulaChanged)
                            {
                                // If none of the replaced devices could be loaded, interfaceModule
                                // is still Guid.Empty and the zone receives that value.
                                zone.ZoneFormula = modifiedFormula;
                                zone.InterfaceModule = interfaceModule;
                            }
                        }
                    }
                }
            }
            return hasUpdateOccured;
        }

        /// <summary>
        /// Moves doors, elevators or zones whose main unit is the old unit over to the new unit,
        /// reaching them through the access points in AccessPointsCollection. It returns true if at
        /// least one group was moved. Nothing is saved here; CompleteSwap saves the changes.
        /// </summary>
        private bool UpdatePreferredUnit(EntityType entityType)
        {
            bool hasUpdate = false;
            PrefetchBeforeUpdatingPreferredUnit(entityType);
            foreach (var t in AccessPointsCollection)
            {
                // This stays null when the access point has no group of the requested type or the
                // group cannot be loaded, and that access point is then skipped.
                TBOAccessPointGroup doorOrZone = null; // or Elevator

                switch (entityType)
                {
                    //The mainunit is the only thing on the ap that changes for a swap between 2 units.

                    case EntityType.AccessPoint:
                        if (t.Door != Guid.Empty)
                        {
                            doorOrZone = Proxy.EntityManager.GetEntity<TBOAccessPointGroup>(t.Door);
                        }
                        break;

                    case EntityType.Elevator:
                        if (t.Elevator != Guid.Empty)
                        {
                            doorOrZone = Proxy.EntityManager.GetEntity<TBOAccessPointGroup>(t.Elevator);
                        }
                        break;

                    case EntityType.Zone:
                        if (t.Zone != Guid.Empty)
                        {
                            doorOrZone = Proxy.EntityManager.GetEntity<TBOAccessPointGroup>(t.Zone);
                        }
                        break;
                }

                // Groups whose main unit is anything other than the old unit are left untouched.
                if (doorOrZone == null || doorOrZone.MainUnit != VertXUnit.Guid)
                {
                    continue;
                }
                doorOrZone.MainUnit = SMCUnit.Guid;
                hasUpdate = true;
            }
            return hasUpdate;
        }

        /// <summary>
        /// Requests the access points' parent data, then the entity data of every group of the
        /// given type they reference, in bulk ahead of the per-access-point lookups in
        /// UpdatePreferredUnit. Entity types without a case here get only the access-point
        /// prefetch.
        /// </summary>
        private void PrefetchBeforeUpdatingPreferredUnit(EntityType entityType)
        {
            var guids = AccessPointsCollection.Select(boAccessPoint => boAccessPoint.EntityGuid);
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, guids, EntityType.CardholderReader, (ValidFlags.Parent));
            switch (entityType)
            {
                case EntityType.AccessPoint:
                        var tabDoorsGuid = new List<Guid>();
                        foreach (var boAccessPont in AccessPointsCollection)
                        {
                            if (boAccessPont.Door != Guid.Empty)
                            {
                                var door = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(boAccessPont.Door);
                                if (door != null)
                                {
                                    tabDoorsGuid.Add(door.EntityGuid);
                                }
                            }
                        }
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, tabDoorsGuid, EntityType.AccessPoint, (ValidFlags.Entity));
                        break;
                case EntityType.Elevator:
                        var tabElevatorsGuid = new List<Guid>();
                        foreach (var boAccessPont in AccessPointsCollection)
                        {
                            if (boAccessPont.Elevator != Guid.Empty)
                            {
                                var elevator = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(boAccessPont.Elevator);
                                if (elevator != null)
                                {
                                    tabElevatorsGuid.Add(elevator.EntityGuid);
                                }
                            }
                        }
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, tabElevatorsGuid, EntityType.Elevator, (ValidFlags.Entity));
                        break;
                case EntityType.Zone:
                        var tabZonesGuid = new List<Guid>();
                        foreach (var boAccessPont in AccessPointsCollection)
                        {
                            if (boAccessPont.Zone != Guid.Empty)
                            {
                                var zone = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(boAccessPont.Zone);
                                if (zone != null)
                                {
                                    tabZonesGuid.Add(zone.EntityGuid);
                                }
                            }
                        }
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, tabZonesGuid, EntityType.Zone, (ValidFlags.Entity));
                        break;
            }
        }

        /// <summary>
        /// For each old-unit device on the side being mapped, finds its new-unit counterpart and
        /// copies over a user-given name, then repoints the access points that used the old device.
        /// Reader type, mode, card-keypad coverage and timeout are copied only when the counterpart
        /// is a reader. Nothing is saved here.
        /// </summary>
        private bool UpdateAccessPoint(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            bool hasUpdateOccured = false;
            foreach (var vertXsubUnitSwap in VertXUnit.SubUnitsCollection)
            {
                // Side A covers interfaces 0–15, and sub-units outside that range are skipped.
                switch (v1000Channel)
                {
                    case ChannelEnumeration.A:
                        if (vertXsubUnitSwap.Interface > 15)
                        {
                            continue;
                        }
                        break;
                    case ChannelEnumeration.B:
                        if (vertXsubUnitSwap.Interface < (int)v1000Channel)
                        {
                            continue;
                        }
                        break;
                }

                foreach (var deviceImageAndSchedule in vertXsubUnitSwap.DevicesCollection)
                {
                    // The counterpart is found by interface (reduced modulo 16 in
                    // GetSmcDeviceGuid), the chosen new-unit channel, position and device type. A
                    // device without a counterpart is left alone.
                    var smcDeviceToInsert = GetSmcDeviceGuid(vertXsubUnitSwap.Interface, smcChannel,
                            deviceImageAndSchedule.Position, deviceImageAndSchedule.DeviceType);
                    if(smcDeviceToInsert == null || smcDeviceToInsert.EntityGuid == Guid.Empty)
                    {
                        continue;
                    }

                    // A name that differs from the physical name counts as user-given and is
                    // copied. A default name is not copied, so the new device keeps whatever name
                    // it has.
                    if (deviceImageAndSchedule.BoDevice.Name != deviceImageAndSchedule.BoDevice.PhysicalName)
                    {
                        smcDeviceToInsert.Name = deviceImageAndSchedule.BoDevice.Name;
                        hasUpdateOccured = true;
                    }

                    if (GuidUsedByAccessPoint(deviceImageAndSchedule.BoDevice.EntityGuid))
                    {
                        var boListAccessPoint = GetAccessPoint(deviceImageAndSchedule.BoDevice.EntityGuid);
                        if (boListAccessPoint.Count != 0)
                        {
                            //We can only change the valid reader
                            if (smcDeviceToInsert.DeviceType == DeviceType.Reader)
                            {
                                smcDeviceToInsert.ReaderType = deviceImageAndSchedule.BoDevice.ReaderType;
                                smcDeviceToInsert.ReaderMode = deviceImageAndSchedule.BoDevice.ReaderMode;
                                smcDeviceToInsert.CardKeypadCoverage = deviceImageAndSchedule.BoDevice.CardKeypadCoverage;
                                smcDeviceToInsert.CardKeypadTimeout = deviceImageAndSchedule.BoDevice.CardKeypadTimeout;
                            }

                            foreach (var boAccessPoint in boListAccessPoint)
                            {
                                boAccessPoint.Device = smcDeviceToInsert.EntityGuid;
                                // A not-configured access point becomes valid once it points at a
                                // new device; every other state is kept.
                                if (boAccessPoint.DeviceState == DeviceState.NotConfigured)
                                {
                                    boAccessPoint.DeviceState = DeviceState.Valid;
                                }

                                // Only doors are realigned to the new interface module; access
                                // points on elevators, zones or areas leave their group's module
                                // as it is.
                                if (boAccessPoint.Door != Guid.Empty)
                                {
                                    var door = Proxy.EntityManager.GetEntity<IBODoor>(boAccessPoint.Door);
                                    if (door != null && door.InterfaceModule != smcDeviceToInsert.InterfaceModule)
                                    {
                                        door.InterfaceModule = smcDeviceToInsert.InterfaceModule;
                                    }
                                }
                                hasUpdateOccured = true;
                            }
                        }
                    }
                }
            }
            return hasUpdateOccured;
        }

        /// <summary>
        /// Bulk-loads the given entities with base, entity, member and behavior data through a
        /// single EntityGuidQuery. An empty list sends no query at all.
        /// </summary>
        private void GetDevicesData(IEnumerable<Guid> list, EntityType type)
        {
            var eq = new EntityGuidQuery();
            foreach (var guid in list)
            {
                eq.QueryData.Add(guid, new EntityGuidQueryData(guid,type, (ValidFlags.Base | ValidFlags.Entity | ValidFlags.Members | ValidFlags.Behaviors)));
            }
            if (eq.QueryData.Count > 0)
            {
                Proxy.EntityManager.EntityQuery(eq);
            }
        }

        /// <summary>
        /// Returns the text between each start delimiter and the next end delimiter. The lazy match
        /// stops at the first end delimiter, so "(a)(b)" yields "a" and "b" while "((a))" yields
        /// "(a". The delimiters are escaped and match literally. The sequence is deferred and
        /// re-runs the selection each time it is enumerated.
        /// </summary>
        private static IEnumerable<string> GetSubStrings(string input, string start, string end)
        {
            var r = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
            return r.Matches(input).Cast<Match>().Select(match => match.Groups[1].Value);
        }

        /// <summary>
        ///     Replace the devive guid for the interlockguid and GuidOverride with the right device guids
        ///     It returns true if a change has been done.
        /// </summary>
        /// <returns>Returns true if a change has been done.</returns>
        private bool UpdateInterlockArea(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            // Every area in the datastore is examined, but only areas with an InterlockArea
            // behavior take part.
            bool hasUpdateOccured = false;
            var queryArea = new EntityTypeQuery();
            var queryTypeArea = new EntityTypeQueryData(EntityType.Area);
            queryArea.QueryTypeData.Add(queryTypeArea);
            var results = Proxy.EntityManager.ExecuteEntityQuery(queryArea);
            this.GetDevicesData(results.Results, EntityType.Area);
            var areas =
                results.Results.Select(guid => Proxy.EntityManager.GetEntity<IBOArea>(guid))
                    .Where(area => area != null)
                    .ToList();

            foreach (var area in areas)
            {
                if (area == null) continue;
                var lockDown = area.GetBehavior(BehaviorType.InterlockArea);
                if (lockDown == null) continue;
                // Only the first GuidLockDown element is used; any later ones in the same XML are
                // ignored.
                var tabLockDown = GetSubStrings(lockDown.XmlData, "<GuidLockDown>", "</GuidLockDown>");
                var vertXLocksDown = tabLockDown as IList<string> ?? tabLockDown.ToList();
                if (vertXLocksDown.Any())
                {
                    var vertXLockDown = vertXLocksDown.First();
                    if (!string.IsNullOrWhiteSpace(vertXLockDown))
                    {
                        Guid guidVertXLockDown;
                        if (Guid.TryParse(vertXLockDown, out guidVertXLockDown))
                        {
                            var vertXGuidChannelL = VertXUnit.GetChannelForDeviceGuid(guidVertXLockDown);
                            var channelVs1000L = v1000Channel;
                            // The guid is replaced only when it belongs to an old-unit device on
                            // the side being mapped. Guids from other devices or from the other
                            // side are left as they are.
                            if (vertXGuidChannelL != null && vertXGuidChannelL == channelVs1000L)
                            {
                                // A non-empty result means ReplaceGuidInBehavior has already
                                // written the new XML into lockDown. The assignment keeps that
                                // same text, and UpdateBehavior stores it on the area.
                                var resultL = ReplaceGuidInBehavior(v1000Channel, vertXLockDown, smcChannel, lockDown);
                                if (!string.IsNullOrWhiteSpace(resultL))
                                {
                                    lockDown.XmlData = resultL;
                                    hasUpdateOccured = true;
                                    area.UpdateBehavior(lockDown);
                                }
                            }
                        }
                    }
                }

                // This search reads the XML after any lock-down replacement above, so both
                // replacements build up in the same behavior.
                var tabOverride = GetSubStrings(lockDown.XmlData, "<GuidOverride>", "</GuidOverride>");
                var vertXOverrides = tabOverride as IList<string> ?? tabOverride.ToList();
                if (vertXOverrides.Any())
                {
                    var vertXOverride = vertXOverrides.First();
                    if (!string.IsNullOrWhiteSpace(vertXOverride))
                    {
                        Guid guidOverrride;
                        if (Guid.TryParse(vertXOverride, out guidOverrride))
                        {
                            var vertXGuidChannelO = VertXUnit.GetChannelForDeviceGuid(guidOverrride);
                            var channelVs1000O = v1000Channel;
                            if (vertXGuidChannelO != null && vertXGuidChannelO == channelVs1000O)
                            {
                                var result = ReplaceGuidInBehavior(v1000Channel, vertXOverride, smcChannel, lockDown);
                                if (!string.IsNullOrWhiteSpace(result))
                                {
                                    lockDown.XmlData = result;
                                    hasUpdateOccured = true;
                                    area.UpdateBehavior(lockDown);
                                }
                            }
                        }
                    }
                }
            }
            return hasUpdateOccured;
        }

        /// <summary>
        /// Returns the updated XML data, or an empty string if nothing has been replaced.
        /// </summary>
        private string ReplaceGuidInBehavior(ChannelEnumeration v1000Channel, string oldGuid, ChannelEnumeration smcChannel,
            IBehavior boBehavior)
        {
            // Searches the old unit's sub-units on the side being mapped for the device whose
            // default lowercase hyphenated guid string equals oldGuid exactly. A guid written in
            // any other form never matches, and an empty string is returned.
            bool hasChangedOccured = false;
            foreach (var vertXSubUnitSwap in VertXUnit.SubUnitsCollection)
            {
                switch (v1000Channel)
                {
                    case ChannelEnumeration.A:
                        if (vertXSubUnitSwap.Interface > 15)
                        {
                            continue;
                        }
                        break;
                    case ChannelEnumeration.B:
                        if (vertXSubUnitSwap.Interface < (int)v1000Channel)
                        {
                            continue;
                        }
                        break;
                }

                foreach (var deviceImageAndSchedule in vertXSubUnitSwap.DevicesCollection)
                {
                    if (deviceImageAndSchedule.BoDevice.EntityGuid.ToString() == oldGuid)
                    {
                        // This is set as soon as the device is found, even if it has no
                        // counterpart, so the search ends after the first matching device either
                        // way.
                        hasChangedOccured = true;
                        var smcDeviceToInsert = GetSmcDeviceGuid(vertXSubUnitSwap.Interface, smcChannel,
                            deviceImageAndSchedule.Position, deviceImageAndSchedule.DeviceType);
                        if (smcDeviceToInsert == null || smcDeviceToInsert.EntityGuid == Guid.Empty)
                        {
                            break;
                        }
                        // Replaces every occurrence of the old guid text in the behavior XML and
                        // changes boBehavior in place before returning the text.
                        boBehavior.XmlData = boBehavior.XmlData.Replace(oldGuid, smcDeviceToInsert.EntityGuid.ToString());

                        return boBehavior.XmlData;
                    }
                }
                if (hasChangedOccured)
                {
                    break;
                }
            }

            // An empty string tells UpdateInterlockArea that nothing was replaced.
            return string.Empty;
        }

        /// <summary>
        /// Repoints event-to-action entries that involve the old unit. Actions sent to one of its
        /// devices on the side being mapped go to the counterpart device, and actions sent to the
        /// unit itself go to the new unit. Entries whose source is the old unit move onto the new
        /// unit. Each change is written back through the source entity and saved at once.
        /// </summary>
        private bool UpdateEvent2Action(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel)
        {
            bool hasUpdateOccured = false;
            var query = new Event2ActionPageQuery();
            // The query starts with no callback and is ended straight away, so the call waits for
            // the page. Any failure while ending it is swallowed, and the method then reports no
            // change.
            var eventPageAsync = Proxy.EventManager.BeginEvent2ActionPageQuery(query, null, null);
            Event2ActionInfoCollection eventPage = null;
            try
            {
                eventPage = Proxy.EventManager.EndEvent2ActionPageQuery(eventPageAsync);
            }
            catch (Exception)
            {
            }

            if (eventPage == null)
            {
                return false;
            }
            foreach (var event2Action in eventPage.Results)
            {
                var vertXGuidChannel = VertXUnit.GetChannelForDeviceGuid(event2Action.Action.Recipient);
                var channelVs1000 = v1000Channel;
                if (vertXGuidChannel != null && vertXGuidChannel == channelVs1000)
                {
                    var vertXInterfaceModule = VertXUnit.GetInterfaceForDeviceGuid(event2Action.Action.Recipient);
                    if (vertXInterfaceModule != -1)
                    {
                        var position = VertXUnit.GetPositionForDeviceGuid(event2Action.Action.Recipient);
                        if (position != -1)
                        {
                            var type = VertXUnit.GetDeviceTypeForDeviceGuid(event2Action.Action.Recipient);
                            if (type != null)
                            {
                                var smcDevice = GetSmcDeviceGuid(vertXInterfaceModule, smcChannel, position, type);

                                if (smcDevice != null)
                                {
                                    // The recipient is changed on the page entry first. The source
                                    // entity's stored entry is then found by UniqueId and replaced
                                    // with this action under its existing event type and sub-type.
                                    event2Action.Action.Recipient = smcDevice.EntityGuid;
                                    int eventTypeId;
                                    int eventTypeSubId;
                                    Lantedor.Synergis.Routables.Actions.Action action;
                                    TBOEntity boEntity = Proxy.EntityManager.GetEntity<TBOEntity>(event2Action.Action.SourceEvent.SourceEntity);
                                    if (boEntity != null &&
                                        boEntity.GetEvent2Action(event2Action.UniqueId, out eventTypeId, out eventTypeSubId, out action))
                                    {
                                        var eventTypeData = new EventTypeData(eventTypeId, eventTypeSubId);
                                        boEntity.UpdateEvent2Action(event2Action.UniqueId, eventTypeData,
                                            event2Action.Action);
                                        hasUpdateOccured = true;
                                        Proxy.EntityManager.SafeUpdateDS();
                                    }
                                }
                            }
                        }
                    }
                }

                // This check does not look at the channel, so an action aimed at the old unit
                // itself moves on whichever SaveMapping call reaches it.
                if (event2Action.Action.Recipient == VertXUnit.Guid && SMCUnit.Guid != Guid.Empty)
                {
                    //The unit itself
                    event2Action.Action.Recipient = SMCUnit.Guid;
                    int eventTypeId;
                    int eventTypeSubId;
                    Lantedor.Synergis.Routables.Actions.Action action;
                    TBOEntity boEntity =
                        Proxy.EntityManager.GetEntity<TBOEntity>(event2Action.Action.SourceEvent.SourceEntity);
                    if (boEntity != null &&
                        boEntity.GetEvent2Action(event2Action.UniqueId, out eventTypeId, out eventTypeSubId,
                            out action))
                    {
                        var eventTypeData = new EventTypeData(eventTypeId, eventTypeSubId);
                        boEntity.UpdateEvent2Action(event2Action.UniqueId, eventTypeData,
                            event2Action.Action);
                        hasUpdateOccured = true;
                        Proxy.EntityManager.SafeUpdateDS();
                    }
                }

                // An entry whose source is the old unit is not edited in place. It is inserted on
                // the new unit under the same event type with its source changed, then removed
                // from the old unit by UniqueId.
                if (event2Action.Action.SourceEvent.SourceEntity == VertXUnit.Guid &&
                    SMCUnit.Guid != Guid.Empty)
                {
                    int eventTypeId;
                    int eventTypeSubId;
                    Lantedor.Synergis.Routables.Actions.Action action;
                    TBOEntity boEntity =
                        Proxy.EntityManager.GetEntity<TBOEntity>(event2Action.Action.SourceEvent.SourceEntity);
                    if (boEntity != null &&
                        boEntity.GetEvent2Action(event2Action.UniqueId, out eventTypeId, out eventTypeSubId,
                            out action))
                    {
                        var settingPrevious = new EventTypeData(eventTypeId, eventTypeSubId);
                        var entityToModify =
                            Proxy.EntityManager.GetEntity<IBOEntity>(SMCUnit.Guid);
                        if (entityToModify != null)
                        {
                            event2Action.Action.SourceEvent.SourceEntity = SMCUnit.Guid;
                            entityToModify.InsertEvent2Action(settingPrevious, event2Action.Action);
                            hasUpdateOccured = true;
                            Proxy.EntityManager.SafeUpdateDS();
                        }
                        // Removal from the old unit runs even when the new unit's entity could not
                        // be loaded.
                        boEntity.RemoveEvent2Action(event2Action.UniqueId);
                    }
                }
            }
            return hasUpdateOccured;
        }

        /// <summary>
        /// Builds a notice listing each unit-only device of the old unit that an access point uses
        /// and whose physical name starts with "V1000". It adds one line per access point, giving
        /// device type, device name and group name. The message box is queued on the UI dispatcher
        /// with BeginInvoke, so this method does not wait for it. Nothing is shown when no such
        /// device exists.
        /// </summary>
        private void CheckDevicesThatCannotBeSwapped(IBOAccessControlUnit vertXUnit)
        {
            string details = string.Empty;

            PrefetchHelper.PrefetchEntitiesStandard(Proxy, ((IBOSupportDevices)vertXUnit).UnitOnlyDevices, EntityType.Device, ValidFlags.Base | ValidFlags.Property);

            foreach (var guidDevice in ((IBOSupportDevices)vertXUnit).UnitOnlyDevices)
            {
                if (GuidUsedByAccessPoint(guidDevice))
                {
                    var boListAccessPoint = GetAccessPoint(guidDevice);
                    var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(guidDevice);

                    if (boDevice != null && boDevice.PhysicalName.StartsWith("V1000") && boListAccessPoint.Any())
                    {
                        var guids = boListAccessPoint.Select(accessPoint => accessPoint.EntityGuid).ToList();
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, guids, ValidFlags.Parent | ValidFlags.Property);

                        // Aggregate appends one formatted line plus a newline per access point to
                        // the current text, so lines from all devices end up in one message.
                        details = boListAccessPoint.Select(GetAccessPointGroupName).Aggregate(details, (current, configuredOn) => current + (string.Format(TLanguage.GetString(11765),GetDeviceType(boDevice), boDevice.Name, configuredOn) + Environment.NewLine));
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(details))
            {
                Action action = () =>
                {
                    EmoMessageBox.Show(TLanguage.GetString(11764), details, TLanguage.GetString(25), EmoMessageBoxImage.Information);
                };
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Returns a localized label for the device's kind: inputs and outputs have their own text,
        /// and every other type gets the generic fallback.
        /// </summary>
        private static string GetDeviceType(IBODevice device)
        {
            string type = TLanguage.GetString(99);
            switch (device.DeviceType)
            {
                case DeviceType.Input:
                    type = TLanguage.GetString(1535);
                    break;
                case DeviceType.Output:
                    type = TLanguage.GetString(1536);
                    break;
            }

            return type;
        }

        /// <summary>
        /// Names the group an access point belongs to by checking area, door, elevator and zone in
        /// that order and using the first non-empty link. If that group cannot be loaded, the
        /// fallback label is kept and the later links are not tried.
        /// </summary>
        private string GetAccessPointGroupName(IBOAccessPoint accessPoint)
        {
            string name = TLanguage.GetString(708);

            if (accessPoint.Area != Guid.Empty)
            {
                var area = Proxy.EntityManager.GetEntity<IBOArea>(accessPoint.Area);
                if (area != null)
                {
                    name = ((IBOEntity)area).Name;
                }
            }
            else if (accessPoint.Door != Guid.Empty)
            {
                var door = Proxy.EntityManager.GetEntity<IBODoor>(accessPoint.Door);
                if (door != null)
                {
                    name = ((IBOEntity)door).Name;
                }
            }
            else if (accessPoint.Elevator != Guid.Empty)
            {
                var elevator = Proxy.EntityManager.GetEntity<IBOElevator>(accessPoint.Elevator);
                if (elevator != null)
                {
                    name = ((IBOEntity)elevator).Name;
                }
            }
            else if (accessPoint.Zone != Guid.Empty)
            {
                var zone = Proxy.EntityManager.GetEntity<IBOZone>(accessPoint.Zone);
                if (zone != null)
                {
                    name = ((IBOEntity)zone).Name;
                }
            }

            return name;
        }

        /// <summary>
        /// A null collection counts as "not used".
        /// </summary>
        private bool GuidUsedByAccessPoint(Guid guid)
        {
            return AccessPointsCollection != null &&
                   AccessPointsCollection.Any(boAccessPoint => boAccessPoint.Device == guid);
        }

        /// <summary>
        /// Returns every access point bound to the device, possibly several. It returns an empty
        /// list rather than null when the collection is missing, so callers can use Count or Any
        /// directly.
        /// </summary>
        private List<IBOAccessPoint> GetAccessPoint(Guid deviceGuid)
        {
            return AccessPointsCollection == null
                ? new List<IBOAccessPoint>()
                : AccessPointsCollection.Where(boAccessPoint => boAccessPoint.Device == deviceGuid).ToList();
        }

        /// <summary>
        /// Finds the new-unit device at an old-unit device's location. The interface is reduced
        /// modulo 16 because side B interfaces 16–31 correspond to 0–15 on a new-unit channel; for
        /// example, interface 18 looks for interface 2. Only the first sub-unit with that interface
        /// and channel is searched, and null means it has no device of that type at that position.
        /// </summary>
        private IBODevice GetSmcDeviceGuid(int interfaceId, ChannelEnumeration channel, int position, DeviceType? deviceType)
        {
            //The unit is on Side A or B.
            foreach (var smcSubUnitSwap in SMCUnit.SubUnitsCollection.Where(subUnit => subUnit.Interface == interfaceId % 16 && subUnit.Channel == channel))
            {
                // The first device with the same type and position wins.
                foreach (var deviceImageAndSchedule in smcSubUnitSwap.DevicesCollection.Where(device => device.DeviceType == deviceType && device.Position == position))
                {
                    return deviceImageAndSchedule.BoDevice;
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Appends every query result that loads as an IBOAccessPoint and skips the rest; a null
        /// proxy adds nothing. The collection is not cleared here.
        /// </summary>
        private void ShowQueryResults(IEntityQuery query, IDatastoreProxy proxy)
        {
            if (proxy == null)
            {
                return;
            }

            foreach (var boAccessPoint in proxy.EntityManager.ExecuteEntityQuery(query).Results
                .Select(guid => proxy.EntityManager.GetEntity<IBOAccessPoint>(guid))
                .Where(unit => unit != null))
            {
                AccessPointsCollection.Add(boAccessPoint);
            }
        }

        /// <summary>
        /// A side counts as populated when it has a sub-unit with a known type: side A for
        /// interfaces up to 15, side B for interfaces above 15. Each populated side needs a channel
        /// from GetChannelMatch, and side B's lookup is also given side A's match. The result is
        /// false when a populated side has no match or when neither side has a typed sub-unit.
        /// </summary>
        private bool SmcIsCompatible()
        {
            ChannelEnumeration? matchingChannel = null;

            var unitAHasDevice =
                VertXUnit.SubUnitsCollection.Where(subUnit => subUnit.Type != null)
                    .Any(subUnit => subUnit.Interface <= 15);

            if(unitAHasDevice)
            {
                matchingChannel = AccessControlUnitSwapBaseClass.GetChannelMatch(ChannelEnumeration.A, SMCUnit, VertXUnit);

                if(matchingChannel == null)
                {
                    return false;
                }
            }

            var unitBHasDevice = VertXUnit.SubUnitsCollection.Where(subUnit => subUnit.Type != null).Any(subUnit => subUnit.Interface > 15);

            if (unitBHasDevice)
            {
                if(AccessControlUnitSwapBaseClass.GetChannelMatch(ChannelEnumeration.B, SMCUnit, VertXUnit,
                    matchingChannel) == null)
                {
                    return false;
                }
            }

            if(!unitAHasDevice && !unitBHasDevice)
            {
                return false;
            }

            return true;
        }
    }
}
