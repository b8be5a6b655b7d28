// Part of the Directory server stand-in: the entities of the LPR role's parking module (045) as
// the Directory file gives them: the role, parking zones with their cameras and rules, parking
// rules, and hotlists.
//   <Role Id=".." Name=".." />
//   <Lpr Id=".." Name=".." Manager="ROLE" Capacity="10" TimeZone="UTC" MaxInventoryDuration="1.00:00:00"
//        Rules="RULE..." Entries="CAMERA..." Exits="CAMERA..." Hotlist="HOTLIST" />
//   <LprHotlistRule Id=".." Name=".." FreeParkingPeriod="00:00:05" GracePeriod="00:00:05"
//        DefaultExpirationDelay="01:00:00" PayByPlate="true" Permit="PERMIT" />
//   <Hotlist Id=".." Name=".." File="/tmp/hotlist.txt" />
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Directory.StandIn
{
    internal static class ParkingEntityReader
    {
        public static BOEntity Create(DirectoryServer server, Guid id, EntityType type, XElement element)
        {
            switch (type)
            {
                case EntityType.Role:
                    return new BORole(server, id)
                    {
                        RoleType = GuidOf(element, element.Attribute("RoleType") != null ? "RoleType" : "Type"),
                        // The role's configuration XML is the element's child, as the role stores it.
                        SpecificXml = element.Elements().Select(e => e.ToString()).FirstOrDefault() ?? string.Empty
                    };
                case EntityType.Lpr:
                    var zone = new BOParkingZone(server, id)
                    {
                        LprManager = GuidOf(element, "Manager"),
                        Capacity = (uint?)element.Attribute("Capacity") ?? 0,
                        TimeZone = TimeZoneInfo.FindSystemTimeZoneById((string)element.Attribute("TimeZone") ?? "UTC"),
                        MaxInventoryDuration = TimeOf(element, "MaxInventoryDuration", TimeSpan.FromDays(1)),
                        Hotlist = GuidOf(element, "Hotlist"),
                        Running = true,
                    };
                    zone.ParkingZoneRules.AddRange(Guids(element, "Rules"));
                    zone.EntryCameras.AddRange(Guids(element, "Entries"));
                    zone.ExitCameras.AddRange(Guids(element, "Exits"));
                    return zone;
                case EntityType.LprHotlistRule:
                    return new BOParkingZoneRule(server, id)
                    {
                        FreeParkingPeriod = TimeOf(element, "FreeParkingPeriod", TimeSpan.Zero),
                        GracePeriod = TimeOf(element, "GracePeriod", TimeSpan.Zero),
                        DefaultExpirationDelay = TimeOf(element, "DefaultExpirationDelay", TimeSpan.Zero),
                        PayByPlateSyncSupport = (bool?)element.Attribute("PayByPlate") ?? false,
                        Permit = GuidOf(element, "Permit"),
                    };
                case EntityType.Hotlist:
                    return new BOLprHotlistRule(server, id) { ContentFilePath = (string)element.Attribute("File") };
                default:
                    return null;
            }
        }

        private static Guid GuidOf(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            return text == null ? Guid.Empty : Guid.Parse(text);
        }

        private static IEnumerable<Guid> Guids(XElement element, string name)
        {
            return ((string)element.Attribute(name) ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse);
        }

        private static TimeSpan TimeOf(XElement element, string name, TimeSpan missing)
        {
            var text = (string)element.Attribute(name);
            return text == null ? missing : TimeSpan.Parse(text);
        }
    }

    public class BORole : BOEntity, IBORole
    {
        public BORole(DirectoryServer server, Guid id) : base(server, id, EntityType.Role)
        {
        }

        public Guid RoleType { get; set; }
        /// <summary>The role's configuration XML (the role element's child in the Directory file); empty when it has none.</summary>
        public string SpecificXml { get; set; } = string.Empty;
        public bool UserIsPartitionAdmin(Guid userGuid) { return false; }
    }

    /// <summary>
    /// A parking zone. A camera listed as an entry or an exit is that to the zone; one listed as
    /// both is an entry for a vehicle approaching it and an exit for one moving away. The last
    /// occupancy notified is kept and told to every connection as a change of the zone.
    /// </summary>
    public class BOParkingZone : BOEntity, IBOParkingZone
    {
        /// <summary>The flag 045 reads a parking zone's running-state change under.</summary>
        private const ValidFlags RunningStateFlag = (ValidFlags)32;

        public BOParkingZone(DirectoryServer server, Guid id) : base(server, id, EntityType.Lpr)
        {
            ParkingZoneRules = new List<Guid>();
            EntryCameras = new List<Guid>();
            ExitCameras = new List<Guid>();
        }

        public Guid LprManager { get; set; }
        public bool Running { get; set; }
        public uint Capacity { get; set; }
        public TimeZoneInfo TimeZone { get; set; }
        public TimeSpan MaxInventoryDuration { get; set; }
        public List<Guid> ParkingZoneRules { get; private set; }
        IList<Guid> IBOParkingZone.ParkingZoneRules { get { return ParkingZoneRules; } }
        public Guid Hotlist { get; set; }
        public List<Guid> EntryCameras { get; private set; }
        public List<Guid> ExitCameras { get; private set; }

        public int Vehicles { get; private set; }
        public int Violations { get; private set; }
        public int EnforcedVehicles { get; private set; }
        public DateTime OccupancyTimestampUtc { get; private set; }

        public ParkingCameraPosition GetCameraDirectionForRead(Guid deviceId, ParkingCameraRelativeMotion relativeMotion)
        {
            bool entry = EntryCameras.Contains(deviceId), exit = ExitCameras.Contains(deviceId);
            if (entry && exit)
                return relativeMotion == ParkingCameraRelativeMotion.Approaching ? ParkingCameraPosition.Entry
                     : relativeMotion == ParkingCameraRelativeMotion.MovingAway ? ParkingCameraPosition.Exit
                     : ParkingCameraPosition.Undefined;
            return entry ? ParkingCameraPosition.Entry : exit ? ParkingCameraPosition.Exit : ParkingCameraPosition.Undefined;
        }

        public void SetRunningState(DateTime timestampUtc, RunningState runningState)
        {
            BeginEdit();
            Running = runningState == RunningState.Running;
            EndEdit();
        }

        /// <summary>A zone runs while a role manages it.</summary>
        public void RefreshState()
        {
            SetRunningState(DateTime.UtcNow, LprManager != Guid.Empty ? RunningState.Running : RunningState.NotRunning);
        }

        public bool RequiresRunningStateUpdate(IEnumerable<EntityUpdate> updates)
        {
            return updates.Any(u => u.EntityGuid == LprManager);
        }

        public void SendOccupancyNotification(int vehicles, int violations, int enforcedVehicles, DateTime timestampUtc)
        {
            BeginEdit();
            Vehicles = vehicles;
            Violations = violations;
            EnforcedVehicles = enforcedVehicles;
            OccupancyTimestampUtc = timestampUtc;
            EndEdit();
        }

        public void AddCamera(Guid camera)
        {
            EntryCameras.Add(camera);
        }

        public void RemoveCamera(Guid camera)
        {
            EntryCameras.Remove(camera);
            ExitCameras.Remove(camera);
        }

        protected override ValidFlags ChangedSince(BOEntity before)
        {
            var zone = (BOParkingZone)before;
            var flags = base.ChangedSince(before);
            if (zone.Running != Running) flags |= RunningStateFlag | ValidFlags.RunningState;
            if (zone.OccupancyTimestampUtc != OccupancyTimestampUtc) flags |= ValidFlags.Attributes;
            return flags;
        }
    }

    /// <summary>A parking rule; a pay-by-plate rule runs while its permit exists.</summary>
    public class BOParkingZoneRule : BOEntity, IBOParkingZoneRule
    {
        public BOParkingZoneRule(DirectoryServer server, Guid id) : base(server, id, EntityType.LprHotlistRule)
        {
        }

        public TimeSpan FreeParkingPeriod { get; set; }
        public TimeSpan GracePeriod { get; set; }
        public TimeSpan DefaultExpirationDelay { get; set; }
        public bool PayByPlateSyncSupport { get; set; }
        public Guid Permit { get; set; }
        public RunningState RunningState { get; private set; }

        public void RefreshState()
        {
            RunningState = !PayByPlateSyncSupport || Server.Find(Permit) != null ? RunningState.Running : RunningState.NotRunning;
        }

        public bool RequiresRunningStateUpdate(IEnumerable<EntityUpdate> updates)
        {
            return updates.Any(u => u.EntityGuid == Permit);
        }
    }

    public class BOLprHotlistRule : BOEntity, IBOLprHotlistRule
    {
        public BOLprHotlistRule(DirectoryServer server, Guid id) : base(server, id, EntityType.Hotlist)
        {
        }

        public RunningState RunningState { get { return RunningState.Running; } }
        public string ContentFilePath { get; set; }
    }
}
