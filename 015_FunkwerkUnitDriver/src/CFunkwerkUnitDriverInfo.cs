/*
 * Reports the driver's identity through the IUnitDriverInfo COM interface. The constructor sets
 * the base class's driver id GUID. The base class supplies the name, version and path. The driver
 * GUID reported is the COM adapter class's GUID, and no discovery GUID is given.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverCommon;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace FunkwerkUnitDriver
{
	#region class CFunkwerkUnitDriverInfo

	[ComVisible(true)]
	[Guid("a2f3faa0-a904-45da-9054-27943d613503")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IUnitDriverInfo))]
	[Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
	public class CFunkwerkUnitDriverInfo : AbstractUnitDriverInfo
	{
		public CFunkwerkUnitDriverInfo()
		{
			m_driverIdGuid = new Guid("DFB6FBC1-7036-4ACD-9A01-7C7768A43729");
		}

		public override void GetDriverInfo(out string driverName, out string version, out string path)
		{
			InternalGetDriverInfo(out driverName, out version, out path);
		}

		public override void GetDriverGuid(out string driverGuid)
		{
			// The "B" format gives the GUID in braces with hyphens, in the form
			// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
			driverGuid = typeof(FunkwerkUnitDriverComAdapter).GUID.ToString("B");
		}

		public override void GetDriverDiscoveryGuid(out string driverGuid)
		{
			driverGuid = null;
		}
	}

	#endregion
}
