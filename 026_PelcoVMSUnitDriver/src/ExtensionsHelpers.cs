/*
 * Shared declarations for the driver: a CCR-based ping contract with a boolean callback, an enum
 * of service kinds, and the numeric flag and state values that discovery puts in its device query.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using System;
using System.Collections;
using ZenlaTec;
using PelcoServicesSarix.PelcoServiceReferencesSarix;

namespace PelcoVMSUnitDriver
{
    public interface IPelcoCameraPinger
    {
        /// <summary>
        /// Reports the ping outcome by calling returnDelegate with true or false.
        /// </summary>
        IEnumerator<ITask> Ping(ResponseMsg responseMsg, PelcoVMSCamera camera, GetPingResponseDelegate returnDelegate);
    }


    public delegate void GetPingResponseDelegate(bool success);

    public enum PelcoServiceType
    {
        Unknown = 0,
        StreamDiscovery = 1,
        VideoOutput = 2,
        PositioningControl = 3,
        LensControl = 4,
        ScriptControl = 5,
    }

    /// <summary>
    /// Values are powers of two so they combine with |; discovery sends 55, which is
    /// DatabaseIds|Types|GetStates|AllAttributes|AllServiceInfo.
    /// </summary>
    [Flags]
    public enum eQueryFlags
    {
        DatabaseIds = 1,
        Types = 2,
        GetStates = 4,
        RootOnly = 8,
        AllAttributes = 16,
        AllServiceInfo = 32,
        GetExpireTime = 64,
    }

    /// <summary>
    /// Plain ordinal states; discovery filters on Online, which is sent as 2.
    /// </summary>
    public enum eUpnpStates
    {
        None = 0,
        InSync = 1,
        Online = 2,
        Offline = 3,
        OutOfSync = 4,
        Invalid = 5,
    }
}
