/*
 * Publishes the CLanteBex driver through COM, with IUnitDriver as the default interface and
 * IUnitDriverEvents as the event source.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace LanteBex
{
	[ComVisible(true),
	Guid("1e66b17a-caf0-40a8-a862-0d1eb2ea8a16"),
	ClassInterface(ClassInterfaceType.None),
	ComSourceInterfaces(typeof(IUnitDriverEvents)),
	ComDefaultInterface(typeof(IUnitDriver)),
	Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
	public class LanteBexComAdapter : UnitDriverComAdapter
	{
		public LanteBexComAdapter()
			: base(new CLanteBex())
		{
			// The base constructor has already run here, so the adapter and m_dispatcherQueue
			// exist when they are passed to the driver.
			m_driver.Init(this, m_dispatcherQueue);
		}

    }
}
