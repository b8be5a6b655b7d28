/*
 * Unit class that PelcoUnitDriver.CreateUnit builds for each connection; its constructor passes
 * the connection parameters, callbacks and dispatcher queue unchanged to OnvifUnit.
 */
namespace PelcoUnitDriver
{
    using System.Collections.Generic;

    using Microsoft.Ccr.Core;

    using ONVIFUnitDriver;

    using UnitDriverBase;

    using UnitDriverCommon;

    internal class PelcoUnit : OnvifUnit
    {
        private Dictionary<int, bool> m_currentVbrState = new Dictionary<int, bool>();

        public PelcoUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
        }
    }
}
