// Written from its callers in 054 (a snapshot's audit metadata and its printed information): who exported, and the
// time of a sequence as text in the zone of the camera it comes from.
using System;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Media.Export
{
    public static class ExportHelper
    {
        /// <summary>The user's name as an export names its operator; empty for no user.</summary>
        public static string GetUserName(IBOUser user)
        {
            return user != null ? user.Name : string.Empty;
        }

        /// <summary>The UTC time as text (general date and time, then the zone's abbreviation) in the zone of the camera of
        /// that id; in this machine's zone for no camera.</summary>
        public static string ConvertTimeToLocal(IDatastoreProxy proxy, DateTime time, Guid entity)
        {
            var camera = entity != Guid.Empty && proxy != null ? proxy.EntityManager.GetEntity<IBOCamera>(entity) : null;
            var zone = camera != null && camera.TimeZone != null ? camera.TimeZone : TimeZoneInfo.Local;
            var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(time, DateTimeKind.Utc), zone);
            return local.ToString("G") + " " + TLanguage.GetTimeZoneAbbreviation(zone, local);
        }
    }
}
