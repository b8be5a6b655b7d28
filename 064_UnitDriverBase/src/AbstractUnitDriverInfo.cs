/*
 * Reports driver identity: a derived class names its driver and GUIDs, and can fill in its name,
 * file version and path from its own assembly through InternalGetDriverInfo.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace UnitDriverBase
{
    using UnitDriversInterfaces;
    using UnitDriverCommon;

    public abstract class AbstractUnitDriverInfo : IUnitDriverInfo
    {
        protected Guid m_driverIdGuid;

        public abstract void GetDriverInfo(out string driverName, out string version, out string path);
        public abstract void GetDriverGuid(out string driverGuid);
        public abstract void GetDriverDiscoveryGuid(out string discoveryGuid);
        /// <summary>
        /// By default the manufacturer is ignored and the same discovery GUID is returned.
        /// </summary>
        public virtual void GetDriverDiscoveryGuid(out string discoveryGuid, string manufacturer)
        {
            GetDriverDiscoveryGuid(out discoveryGuid);
        }

        protected void InternalGetDriverInfo(out string driverName, out string version, out string path)
        {
            // GetCallingAssembly gives the assembly of the method that called this one, such as a
            // derived driver's GetDriverInfo, not this base assembly.
            Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
            driverName = assembly.GetName().Name.ToString();
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            version = myFileVersionInfo.FileVersion;
            path = assembly.Location;
        }

        /// <summary>
        /// Guid of the actual DLL
        /// </summary>
        public Guid DriverIdGuid
        {
            // The field is not assigned in this class, so the value stays Guid.Empty unless a
            // derived class sets it.
            get { return m_driverIdGuid; }
        }

    }
}
