/*
 * Exposes the Honeywell driver to COM clients: the adapter gives a new driver to its base class,
 * then initializes that driver with itself and the dispatcher queue.
 */
using System;

using Cameras.Common;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace HoneywellUnitDriver
{
	/// <summary>
	/// COM clients see IUnitDriver as the default interface and IUnitDriverEvents as the event
	/// source, under this fixed class GUID.
	/// </summary>
	[System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof(IUnitDriver))]
	[System.Runtime.InteropServices.ComSourceInterfaces(typeof(IUnitDriverEvents))]
	[System.Runtime.InteropServices.Guid("e4f561a5-b36a-4c8e-b5ab-4d46e6422924")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class HoneywellUnitDriverComAdapter : UnitDriverComAdapter
	{
		public HoneywellUnitDriverComAdapter() : base(new HoneywellUnitDriver())
		{
		   	// Runs after the base constructor has stored the driver in m_driver.
		   	m_driver.Init(this, m_dispatcherQueue);
		}
	}
}
