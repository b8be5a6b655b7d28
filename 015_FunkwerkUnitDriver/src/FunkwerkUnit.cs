/*
 * Represents one connected unit and turns driver commands into calls on the unit's API wrapper,
 * always addressed by the unit's IPv4 address from the connection parameters. Each command is a
 * CCR iterator that writes its outcome into the ResponseMsg it is given: ping and stream-URI set
 * OK, and failures are recorded with SetErrorInfo. Stream commands first find the stream's
 * capabilities in Caps by entity GUID, then convert them to a flat zero-based stream index.
 * Configuration requests are accepted and left without effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using FunkwerkAPI;

namespace FunkwerkUnitDriver
{
	#region class FunkwerkUnit

	internal class FunkwerkUnit : AbstractUnit
	{
		#region constructor

		public FunkwerkUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
			: base(connectParams, driver, dispatcherQueue)
		{
			// Marks the authentication scheme as fixed for the base class, so connect does not
			// switch it to a negotiated scheme.
			m_isAuthSchemeHardcoded = true;
		}

		#endregion

		#region commands

		public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
		{
			// Any non-zero return from the wrapper counts as failure, and only zero counts as a
			// reply.
			if (0 != FunkwerkApiWrapper.PingUnit(m_connectParams.IPv4))
			{
				responseMsg.SetErrorInfo(StatusCode.UnitError, "Could not ping the unit");
				yield break;
			}

			responseMsg.ResponseParams.StatusCode = StatusCode.OK;
		}

		public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
		{
			// No URI is put into the response; only the status is set.
			responseMsg.ResponseParams.StatusCode = StatusCode.OK;
			yield break;
		}

		public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
		{
			EntityCaps triggeredStreamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

			if (triggeredStreamCaps == null)
			{
				// Targeted Stream does not exist (not found in list of entity guids) -> return error
				responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "The requested stream does not exist.");
				yield break;
			}

			// Here we know that the stream exists, thus start it
			// Test if the request is for unicast or multicast
			if (sendCommandParams.Params.TryGetValue(ParameterType.DeliveryProtocol, out var deliveryProtocol))
			{
				// Only these two protocol values are handled. The wrapper's last argument tells it
				// whether the destination is multicast.
				switch (deliveryProtocol.Value)
				{
					case "unicast_udp":
						if (sendCommandParams.Params.TryGetValue(ParameterType.Unicast_Port, out var unicastPort))
						{
							// Convert.ToInt32 throws on a non-numeric value such as "abc", and the
							// result is not checked against the 0–65535 port range.
							var port = Convert.ToInt32(unicastPort.Value);
							// Unicast streams are sent to the archiver's IPv4 address from the
							// connect parameters. The requester supplies only the port.
							if (0 != FunkwerkApiWrapper.StartStream(m_connectParams.IPv4, GetStreamIndexZeroBase(triggeredStreamCaps), m_connectParams.ArchiverIPv4, port, false))
							{
								responseMsg.SetErrorInfo(StatusCode.UnitError, "Could not get requested stream.");
							}
						}
						else
						{
							responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No port destination was found for the stream request.");
						}

						break;
					case "multicast_udp":
						// Both the address and the port must be present, and missing either one
						// gives InvalidParameter.
						if (sendCommandParams.Params.TryGetValue(ParameterType.Multicast_Address_IPv4, out var multicastAddress)
							&& sendCommandParams.Params.TryGetValue(ParameterType.Multicast_Port, out var multicastPort))
						{
							var port = Convert.ToInt32(multicastPort.Value);
							if (0 != FunkwerkApiWrapper.StartStream(m_connectParams.IPv4, GetStreamIndexZeroBase(triggeredStreamCaps), multicastAddress.Value, port, true))
							{
								responseMsg.SetErrorInfo(StatusCode.UnitError, "Could not get requested stream.");
							}
						}
						else
						{
							responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No port destination or address was found for the stream request.");
						}

						break;
					default:
						responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No implemented delivery protocol was found for the stream request.");
						break;
				}
			}
			else
			{
				responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No delivery protocol was found for the stream request.");
			}
		}

		public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
		{
			EntityCaps triggeredStreamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

			// The wrapper's return value is not checked, so no error is set for a stream that
			// exists.
			if (triggeredStreamCaps != null)
			{
				// Here we know that the stream exists, thus stop it
				FunkwerkApiWrapper.StopStream(m_connectParams.IPv4, GetStreamIndexZeroBase(triggeredStreamCaps));
			}
			else
			{
				responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "The requested stream does not exist.");
			}

			yield break;
		}

		public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
		{
			// The default configuration of the unit is not changed from this driver
			yield break;
		}

		/// <summary>
		/// Flattens a parent/stream pair into one index with four slots per parent. For example,
		/// parent 2 and stream 1 give 2*4+1 = 9, and parent 0 and stream 3 give 3.
		/// </summary>
		private int GetStreamIndexZeroBase(EntityCaps entityCaps)
		{
			return ((int)entityCaps.ParentCaps.NumberZeroBased * 4) + (int)entityCaps.NumberZeroBased;
		}
		#endregion
	}

	#endregion
}
