/*
 * Holds the connection parameters, driver name and GUID of one unit; the constructor sets all
 * three, and outside code can only read them.
 */
using System;

namespace UnitDriverCommon
{
    public class UnitInfo
    {
        public ConnectParams ConnectParams { get; private set; }

        public String DriverName { get; private set; }

        public Guid Guid { get; private set; }

        public UnitInfo(ConnectParams connectParams, string unitDriverName, Guid guid)
        {
            ConnectParams = connectParams;
            DriverName = unitDriverName;
            Guid = guid;
        }
    }

}
