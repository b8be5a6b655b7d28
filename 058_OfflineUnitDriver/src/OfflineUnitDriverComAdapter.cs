/*
 * COM-visible entry object that creates an OfflineUnitDriver and passes it to the base adapter. It
 * then calls Init with this adapter and the base dispatcher queue, so driver events return through
 * the declared COM event interface.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Ccr.Core;
using UnitDriversInterfaces;
using UnitDriverBase;
using UnitDriverCommon;

namespace OfflineUnitDriver
{
    #region OfflineUnitDriverComAdapter
    [ComVisible(true), 
    Guid("c0a85068-97d8-4546-9abd-36114978569f"),
    ClassInterface(ClassInterfaceType.None), 
    ComSourceInterfaces(typeof(IUnitDriverEvents)), 
    ComDefaultInterface(typeof(IUnitDriver)), 
    System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class OfflineUnitDriverComAdapter : UnitDriverComAdapter
    {
        public OfflineUnitDriverComAdapter() : base(new OfflineUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue); 
        }
    }
    #endregion
}
