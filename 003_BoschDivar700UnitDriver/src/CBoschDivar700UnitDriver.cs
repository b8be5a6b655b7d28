/*
 * Implements the Bosch Divar 700 unit driver. The constructor loads unit configuration from an XML
 * file beside the driver assembly. Connect runs a fixed chain of client queries (model name, then
 * logon, then MAC address), and each step runs only while responseMsg's status is still OK. The
 * first failure therefore skips the remaining steps. The results go to ProcessConnectResponse.
 * CreateUnit builds BoschDivar700Unit instances that share the COM adapter and the dispatcher
 * queue.
 */
using System;
using System.Collections.Generic;

using Microsoft.Ccr.Core;

using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common;

namespace BoschDivar700UnitDriver
{
    public class CBoschDivar700UnitDriver : AbstractUnitDriver
    {
        #region Constants

        public const string UnitDriverName = "BoschDivar700";

        #endregion

        #region AbstractUnitDriver overrides

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
            get { return false; }
        }

        public CBoschDivar700UnitDriver()
        {
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "BoschDivar700UnitConfiguration.xml"));
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // Connect stops before any client is created when RefuseUnsecureConnection returns
            // true.
            if (RefuseUnsecureConnection(connectParams, responseMsg)) { yield break; }

            int error = 0;
            ResponseParams responseParams = responseMsg.ResponseParams;
            string unitModelName = null;
            Guid unitResponseGuid = Guid.Empty;
            BoschDivar700Client client = null;

            if (error == 0)
            {
                responseParams.StatusCode = StatusCode.OK;
                client = new BoschDivar700Client(connectParams, m_dispatcherQueue);

                #region Query Device Model

                BoschDivar700ClientMsg divarResponse = new BoschDivar700ClientMsg();

                yield return new SafeIterativeTask(() => client.QueryModelName(responseMsg, divarResponse));

                if (responseParams.StatusCode == StatusCode.OK)
                {
                    unitModelName = divarResponse.Result;
                    // The model name is captured before divarResponse is replaced for the logon
                    // call.
                    divarResponse = new BoschDivar700ClientMsg();
                    yield return new SafeIterativeTask(() => client.LogonToUnit(responseMsg, divarResponse));
                }

                #endregion

                #region Query MAC Address

                if (responseParams.StatusCode == StatusCode.OK)
                {
                    // Once the model query and logon have succeeded, Digest authentication is
                    // requested through UpgradeAuthSchemeIfNeeded before the MAC query.
                    UpgradeAuthSchemeIfNeeded(AuthenticationScheme.Digest, connectParams, responseMsg);
                    divarResponse = new BoschDivar700ClientMsg();
                    yield return new SafeIterativeTask(() => client.QueryMacAddress(responseMsg, divarResponse));
                }

                #endregion

                if (responseParams.StatusCode == StatusCode.OK)
                {
                    // divarResponse here holds the MAC query's message, and the status check above
                    // guarantees that this query succeeded.
                    unitResponseGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), divarResponse.Result);
                }
            }
            else
            {
                responseParams.StatusCode = StatusCode.UnknownError;
            }

            // This runs on every path past the security check, failures included; on failure
            // unitResponseGuid stays Guid.Empty and unitModelName may be null.
            yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitResponseGuid, unitModelName, client));
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        { 
            // Fixed per-driver value that Connect mixes into the GUID derived from the MAC
            // address.
            return 19;
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, Object optional = null)
        {
            return new BoschDivar700Unit(connectParams, m_comAdapter, m_dispatcherQueue, optional);
        }

        #endregion
    }
}
