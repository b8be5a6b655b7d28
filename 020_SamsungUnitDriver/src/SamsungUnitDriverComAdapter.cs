/*
 * Exposes the Samsung unit driver to COM clients under a fixed class GUID, with the unit driver
 * events interface as its event source. The constructor builds a SamsungUnitDriver with a null
 * argument and hands it to the base adapter. It then initializes that driver with this adapter and
 * the base dispatcher queue.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Cameras.Common;
using Microsoft.Ccr.Core;
using SunapiCommon;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    [ComVisible(true)]
    [Guid("8aa904cf-5685-4dfc-b00a-e79d35948af0")]
    [ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriver))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class SamsungUnitDriverComAdapter : UnitDriverComAdapter
    {
		public SamsungUnitDriverComAdapter()
                : base(new SamsungUnitDriver(null))
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
