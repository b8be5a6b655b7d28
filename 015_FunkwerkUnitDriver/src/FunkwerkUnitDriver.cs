using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriversInterfaces;
using UnitDriverCommon;

namespace FunkwerkUnitDriver
{
	public class FunkwerkUnitDriver : AbstractUnitDriver
	{
		#region base overrides

		public const string UnitDriverName = "Funkwerk";

		public FunkwerkUnitDriver()
			: base()
		{
			// The configuration file is read from the folder of the driver assembly at
			// construction, before any unit connects.
			LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(),
				"FunkwerkUnitConfiguration.xml"));
		}

		/// <summary>
		/// Name of the driver.
		/// </summary>
		public override string DriverName
		{
			get { return UnitDriverName; }
		}

		/// <summary>
		/// Create the specific IUnit instance.
		/// </summary>
		/// <param name="connectParams">The connection parameters.</param>
		/// <param name="optionnal">Additionnal parameters used by some drivers.</param>
		/// <returns>The IUnit instance corresponding to the unit to be connected.</returns>
		protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
		{
			return new FunkwerkUnit(connectParams, m_comAdapter, m_dispatcherQueue);
		}

		protected override string GetSpecificDriverAssemblyPath()
		{
			return GetCallingAssemblyPath();
		}

		protected override uint GetDriverGuidDisambiguator()
		{
			// Mixed into generated unit GUIDs so units of this driver do not collide with other
			// drivers at the same address and port.
			return 100;
		}

		#endregion

		public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
		{
			if (RefuseUnsecureConnection(connectParams, responseMsg))
			{
				yield break;
			}

			// field 1,2 : 4 bytes IPv4. Field 3 and 4 is 2 bytes port number.
			Guid generatedGuid = generatedGuid = CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(GetDriverGuidDisambiguator(), connectParams.IPv4Obj, connectParams.ControlPort);
			// A failed registration sets an error but does not stop the connect flow;
			// ProcessConnectResponse still runs with this response.
			if (0 != FunkwerkAPI.FunkwerkApiWrapper.RegisterVNS(connectParams.IPv4, connectParams.UserName, connectParams.Password))
			{
				responseMsg.SetErrorInfo(StatusCode.UnitError, "Could not connect to the unit");
			}

			// Upgrade auth scheme to negotiated quick pacs scheme if the scheme is not hardcoded
			UpgradeAuthSchemeIfNeeded(AuthenticationScheme.ThirdParty, connectParams, responseMsg);

			yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null));
		}

		public override IEnumerator<ITask> GetCapabilities(Guid unitGuid, ResponseMsg responseMsg)
		{
			OnGetCapabilitiesParams capsResponse = (OnGetCapabilitiesParams)responseMsg.ResponseParams;
			AbstractUnit temp;

			// Only units created by this driver get caps; a missing or foreign entry is answered
			// as entity not found.
			if (m_unitMap.TryGetValue(unitGuid, out temp) && temp != null && temp is FunkwerkUnit)
			{
				FunkwerkUnit funkwerkUnit = temp as FunkwerkUnit;

				// Forward to base class implementation to populate funkwerkUnit.Caps. FunkwerkUnit handles all this in standardized way, so customizations OnBeforeGetConfiguration or OnAfterGetConfiguration are not needed
				yield return new SafeIterativeTask(() => base.GetCapabilities(unitGuid, responseMsg));

				// Customize caps response, to send back to client
				capsResponse.UnitCaps = funkwerkUnit.Caps;
				capsResponse.StatusCode = StatusCode.OK;
			}
			else
			{
				capsResponse.UnitCaps = null;
				responseMsg.SetErrorEntityNotFound(unitGuid);
				yield break;
			}
		}
	}
}
