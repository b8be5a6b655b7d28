using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using UnitDriverBase;
using System.Reflection;

namespace TelroVex
{
	/// <summary>
	/// Adapter class providing an interface to the Unit Driver (CTelroVex) for COM/C++
	/// </summary>
	[ComVisible(true),
		ComSourceInterfaces(typeof(IUnitDriverEvents)),
		ClassInterface(ClassInterfaceType.None),
		ComDefaultInterface(typeof(IUnitDriver)),
		Obfuscation(ApplyToMembers=true,Exclude=true,StripAfterObfuscation=true),
		Guid("37bc150a-6baa-4491-8c76-c2e35ca1a354")]
	public class TelroVexComAdapter : UnitDriverComAdapter
	{
		#region Construction, initialization and deinitialization
		/// <summary>
		/// The driver must exist before base construction so that Init can take this adapter and
		/// the dispatcher queue set up by the base.
		/// </summary>
		public TelroVexComAdapter() : base(new CTelroVex())
		{
			m_driver.Init(this, m_dispatcherQueue);
		}
		#endregion

	}
}
