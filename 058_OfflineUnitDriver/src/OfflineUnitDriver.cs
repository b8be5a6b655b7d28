/*
 * Driver entry point that creates offline units and connects them. Construction loads unit
 * configuration from an XML file next to the driver assembly. Connect derives the unit Guid from
 * the unit name and this driver's disambiguator, then validates the target path. Only after that
 * does it hand the connection to ProcessConnectResponse. It logs the outcome and, on success,
 * stores the unit name as the ID parameter of the new unit's capabilities.
 */
using System;
using System.Collections.Generic;

using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace OfflineUnitDriver
{
    #region OfflineUnitDriver
    public class OfflineUnitDriver : AbstractUnitDriver
    {
        public const string UnitDriverName = "Offline";

        public OfflineUnitDriver() : base()
        {
            string xmlConfigPath = System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "OfflineUnitConfiguration.xml");
            LoadUnitsConfiguration(xmlConfigPath);
        }

        protected override string GetSpecificDriverAssemblyPath() 
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // GenerateGuidFromParams places this value in the first two bytes of the Guid's last
            // field, as 0x00 then 0x86.
            return 0x00000086; // 134
        }

        #region AbstractUnitDriver Members
        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
            get { return true; }
        }

        /// <summary>
        /// The optional argument is ignored; the COM adapter serves as the unit's callback target.
        /// </summary>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new OfflineUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }
        #endregion
        #region Connect/Disconnect

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // The Guid depends only on the unit name and the disambiguator. Reconnecting the same
            // name therefore yields the same Guid, whatever unitGuid the caller passed.
            Guid generatedUnitGuid = OfflineHelpers.GenerateGuidFromParams(connectParams, GetDriverGuidDisambiguator());
            yield return new SafeIterativeTask(() => OfflineHelpers.ValidatePath(connectParams, generatedUnitGuid, responseMsg));
            // ProcessConnectResponse runs only if path validation left the response OK, so the
            // second IsOk check reflects both steps.
            if (responseMsg.IsOk())
            {
                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedUnitGuid, connectParams.ModelName, null));
            }

            if (responseMsg.IsOk())
            {
                DebugTrace.Info(
                    OfflineUnitDriver.UnitDriverName, 
                    generatedUnitGuid, 
                    "File repository connected. ID: ", 
                    connectParams.UnitName, 
                    " Guid: ", 
                    generatedUnitGuid.ToString(), 
                    " Path: ", 
                    connectParams.Path);

                // The unit is looked up by the generated Guid, and the cast is checked before the
                // ID is written.
                OfflineUnit offlineUnit = GetUnit(generatedUnitGuid) as OfflineUnit;
                if (offlineUnit != null)
                {
                    offlineUnit.Caps.Params.UpdateOrAdd(ParameterType.ID, connectParams.UnitName);
                }
            }
            else
            {
                DebugTrace.Error(
                    OfflineUnitDriver.UnitDriverName, 
                    generatedUnitGuid, 
                    "Cannot add unit. ",
                    responseMsg.ResponseParams.StatusDetails, 
                    " ID: ", 
                    connectParams.UnitName, 
                    " Guid: ", 
                    generatedUnitGuid.ToString(), 
                    " Path: ", 
                    connectParams.Path);
            }
        }
        #endregion
    }
    #endregion
}
