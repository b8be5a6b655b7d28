// Members of the directory interfaces that the Media Gateway (044) calls, written from its calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.VideoSurveillance.Common;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy : IDisposable
    {
        IReportManager ReportManager { get; }

        ILicenseManager LicenseManager { get; }

        void LogOff();
    }

    public partial interface ILogin
    {
        /// <summary>Logs the connection on to the Directory at <paramref name="directory"/>; a negative timeout waits as long as it takes.</summary>
        Task<LogonResult> LogOnAsync(int timeoutMilliseconds, string directory, ILoginCredential credential);
    }

    public enum LogonResult
    {
        Success,
        InvalidCredentials,
        DirectoryNotFound,
        Timeout,
    }

    /// <summary>The licence items a connection takes from the system's licence and gives back.</summary>
    public interface ILicenseManager
    {
        LicenseRequestError IncrementLicense(TLicenseInfo.LicenseItem item, int count);

        void DecrementLicense(TLicenseInfo.LicenseItem item, int count);
    }

    /// <summary>How writing the entity edits to the Directory went: the error it ended with, or none.</summary>
    public class EntityUpdateResult
    {
        public EntityUpdateResult(SystemError error)
        {
            Error = error;
        }

        public bool Success => Error == null;
        public SystemError Error { get; private set; }

        /// <summary>The result of an update that ended with the error, or with none (null).</summary>
        public static implicit operator EntityUpdateResult(SystemError error)
        {
            return new EntityUpdateResult(error);
        }

        /// <summary>The error the update ended with, or null (042's entity manager wraps it in its own result).</summary>
        public static implicit operator SystemError(EntityUpdateResult result)
        {
            return result?.Error;
        }
    }

    public partial interface IEntityManager
    {
        Task<WFEntityQueryResult> EntityQueryAsync(EntityQuery query);

        /// <summary>A copy of the connection's filter.</summary>
        AppFilter GetFilter();

        /// <summary>Replaces the connection's filter.</summary>
        void SetFilter(AppFilter filter);

        /// <summary>Adds the filter's entries to the connection's.</summary>
        void AddFilter(AppFilter filter);

        /// <summary>Adds the event types to the connection's filter (039's door credential reader).</summary>
        void AddFilter(TEventFilter filter);

        /// <summary>Takes the event types out of the connection's filter again (039's door credential reader, on dispose).</summary>
        void ClearFilter(TEventFilter filter);
    }

    public partial interface ISecurityManager
    {
        /// <summary>True when the user holds the privilege.</summary>
        bool IsPrivilegeGranted(Guid privilege, Guid userId);
    }

}

namespace Lantedor.Sentinel.Common.Interfaces.License
{
    public enum LicenseRequestError
    {
        Success,
        /// <summary>Every licensed item is in use, or the licence has none.</summary>
        LicenseExceeded,
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A network card of a server, as its addresses in text.</summary>
    public class ServerNetworkInterface
    {
        public string IPv4 { get; set; }
        public string IPv6 { get; set; }
    }

    /// <summary>An address a server is reached at on its private network.</summary>
    public class ServerPrivateAddress
    {
        public IPAddress IPAddress { get; set; }
        public bool IsEnabled { get; set; }
    }

    public partial interface IBOServer
    {
        IList<ServerNetworkInterface> NetworkInterfaces { get; }
        /// <summary>The server's public host name or address, with its port; empty when it has none.</summary>
        string PublicEndPoint { get; }
        IList<Guid> ParentNetworks { get; }
        int WebPort { get; }
        int SecureWebPort { get; }
        Version MajorVersion { get; }
        /// <summary>The server's full version (043's enroller checks it).</summary>
        Version ExactVersion { get; }
    }

    public partial interface IBORole
    {
        /// <summary>The servers the role runs on, with their failover order and network binding.</summary>
        IDictionary<Guid, ServerInfo> RoleServers { get; }
        /// <summary>The server the role runs on now (the first of its servers); empty when it has none.</summary>
        Guid CurrentServer { get; }
        RunningState RunningState { get; }
        bool Running { get; }
        void SetRunningState(DateTime time, RunningState state);
        /// <summary>The role's private XML as the type; a new one when the role has none.</summary>
        T GetSpecificPrivateXml<T>() where T : class, new();
        /// <summary>Edits the role's private XML (on the update thread).</summary>
        void UpdateSpecificPrivateXml<T>(Action<T> update) where T : class, new();
        /// <summary>A private value of the role (a password), or null.</summary>
        SecureString GetPrivateValue(string key);
        void UpdatePrivateValue(string key, SecureString value);
    }

    public partial interface IBOCamera
    {
        /// <summary>A camera whose unit is gone: its archive stays, it has no live stream.</summary>
        bool IsGhostCamera { get; }
        bool IsFederated { get; }
        Lantedor.Synergis.Common.Enumerations.StreamUsage FederationStreamUsage { get; }
        Guid FederationUserId { get; }
        /// <summary>The camera's streams for the usage, as reached from the network.</summary>
        CameraStreams GetStreams(Guid networkId, Lantedor.Synergis.Common.Enumerations.StreamUsage usage);
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The Media Router role of the system.</summary>
        Guid LocatorId { get; }
    }

    public partial interface IBOUser
    {
        /// <summary>How far back the user may view the archive; zero for no limit.</summary>
        TimeSpan ArchiveViewingLimitation { get; }
    }
}
