/*
 * Exposes the ONVIF Profile S driver to COM by building an OnvifProfileSUnitDriver in the base
 * constructor call and then initialising it with this adapter and its dispatcher queue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using ONVIFCommunicationLayer;
using UnitDriverBase;
using ErrorCode = UnitDriverCommon.StatusCode;
using UnitDriverCommon;

namespace OnvifProfileSUnitDriver {
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true),
    ComVisible(true),
    Guid("94735e12-a0ef-4832-ac96-7f3612044338"),
    ComSourceInterfaces(typeof(IUnitDriverEvents)),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IUnitDriver))]
    public class OnvifProfileSUnitDriverComAdapter : UnitDriverComAdapter {

        public OnvifProfileSUnitDriverComAdapter()
            : base(new OnvifProfileSUnitDriver()) {

            // Init runs after the driver's constructor has loaded its configuration.
            this.m_driver.Init(this, this.m_dispatcherQueue);
        }
    }
}
