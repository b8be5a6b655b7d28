/*
 * Exposes the driver to COM. It builds a new FunkwerkUnitDriver for the base adapter, then
 * initializes that driver with this adapter and its dispatcher queue.
 */
using System.Runtime.InteropServices;
using Microsoft.Ccr.Core;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;
using UnitDriverCommon;

namespace FunkwerkUnitDriver
{
	[Guid("b317fc39-6d58-41f0-9db2-634c2507a77b")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IUnitDriver))]
	[ComSourceInterfaces(typeof(IUnitDriverEvents))]
	[Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
	public class FunkwerkUnitDriverComAdapter : UnitDriverComAdapter
	{
		#region Constructor

		public FunkwerkUnitDriverComAdapter()
			: base(new FunkwerkUnitDriver())
		{
			// This runs only after the base constructor has stored the new driver in m_driver, so
			// Init is called on that instance.
			m_driver.Init(this, m_dispatcherQueue);
		}

		#endregion
	}
}
