/*
 * Adds Canon H.264 variable-bit-rate handling to an ONVIF unit by sending Canon HTTP read and
 * write messages alongside the ONVIF media client. CreateMediaClient passes GetBitRateConfig and
 * ApplyBitRateConfig to the Canon media client as callbacks. Reads go through SendReadRequest.
 * Writes go through SetupConfigIfDifferent, which first reads the unit's current values and then
 * writes only the ones that differ. The last VBR value applied to each stream is kept in
 * m_currentVbrState, so later configuration calls that omit it still send it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common.Parameters;

using MessageNamespace = UnitDriverCommon;
using ONVIFCommunicationLayer;
using ONVIFUnitDriver;
using ONVIFUnitDriver.CapabilitiesHelpers;
using OnvifServicesLatest.Media;
using Cameras.Common.Parameters; // the parameter container types live in Cameras.Common.Parameters

namespace CanonUnitDriver
{
	class CanonUnit : OnvifUnit
	{
		private readonly CanonHttpPageRetriever m_pageRetriever;

		/// <summary>
		/// Keyed by zero-based stream number (entity Number minus one); true means variable bit
		/// rate was the last value applied.
		/// </summary>
		private Dictionary<int, bool> m_currentVbrState = new Dictionary<int, bool>();

		public CanonUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
			: base(connectParams, driver, dispatcherQueue)
		{
			m_pageRetriever = new CanonHttpPageRetriever();
		}

		protected override void CreateMediaClient(RetrievedCapabilities retrievedCapabilities)
		{
			// check if entity exists
			object media1EntityObj;
			// A client is built only when the ONVIF ver10 media service is listed; otherwise
			// m_mediaClient is left as it was.
			if (retrievedCapabilities.SupportedMediaServices.Any() &&
				retrievedCapabilities.SupportedMediaServices.TryGetValue("http://www.onvif.org/ver10/media/wsdl", out media1EntityObj))
			{
				// The constructor depends on the capability type; the older Capabilities form also
				// needs the service XAddress passed explicitly.
				if (media1EntityObj is MediaCapabilities)
				{
					m_mediaClient = new MediaClient.CanonMedia1Client(m_unitGuid, m_capsBuilder, m_dispatcherQueue,
						m_connectParams as OnvifConnectParams, media1EntityObj as MediaCapabilities,
						KeepCurrentSessionTransactionAlive,
						ApplyBitRateConfig, GetBitRateConfig);
				}
				else
				{
					m_mediaClient = new MediaClient.CanonMedia1Client(m_unitGuid, m_capsBuilder, m_dispatcherQueue,
						m_connectParams as OnvifConnectParams,
						retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/media/wsdl"], media1EntityObj as OnvifServicesLatest.Media.Capabilities,
						KeepCurrentSessionTransactionAlive,
						ApplyBitRateConfig, GetBitRateConfig);
				}
			}
		}

		/// <summary>
		/// Reads the stream's UseConstantBitRate value and stores its inverse as
		/// EncoderVariableBitRate, so "0" becomes true and "1" becomes false; a missing or
		/// non-numeric value leaves the capabilities untouched.
		/// </summary>
		IEnumerator<ITask> GetBitRateConfig(ResponseMsg responseMsg, EntityCapsConfiguration currentEntityCaps, int streamNumber)
		{
			var paramValueList = new CanonMsgValuePairList();
			var p = new CanonMsgParamValuePair();
			p.Param = CanonMsgParam.UseConstantBitRate;
			// The stream number fills the format slot of the Canon parameter name.
			p.FormatItemValues = new object[] { streamNumber };
			paramValueList.Add(p);

			var internalResponseMsg = new CanonHttpResponseMsg();
			yield return new SafeIterativeTask(() => SendReadRequest(responseMsg, internalResponseMsg,
				paramValueList, "Unable to read settings from unit"));

			if (responseMsg.IsOk())
			{
				var useConstantBitRateParam = internalResponseMsg.ParamValuePairList.Find(CanonMsgParam.UseConstantBitRate);
				if (useConstantBitRateParam != null)
				{
					int useConstantBitRate;
					if (int.TryParse(useConstantBitRateParam.Value, out useConstantBitRate))
					{
						currentEntityCaps.Capabilities.UpdateOrAdd(ParameterType.EncoderVariableBitRate, useConstantBitRate == 0);
					}
				}
			}
		}

		IEnumerator<ITask> ApplyBitRateConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps currentEntityCaps)
		{
			var paramValueList = new CanonMsgValuePairList();
			// For example, entity Number 1 maps to key 0 in m_currentVbrState.
			var streamNumber = ((int)currentEntityCaps.Number) - 1;

			bool vbrParamFound = false;

			foreach (var parameter in setConfigParams.Params)
			{
				var paramEnum = parameter.ParamEnum;

				switch (paramEnum)
				{
					case ParameterType.EncoderVariableBitRate:
						bool varBitRateVal = false;
						parameter.TryGetBoolValue(ref varBitRateVal);

						// VBR applies only to streams whose codec matches "h264", ignoring case;
						// other streams are logged and are neither written nor remembered.
						if (!currentEntityCaps.Params.CheckParameter(ParameterType.VideoInput_Stream_Codec, (string codec) => string.Compare("h264", codec, true) == 0))
						{
							DebugTrace.Info("ONVIF", m_unitGuid,
								"SetConfig_VideoStream[Canon]: Ignoring VBR config because the stream is not h264.");
						}
						else
						{
							// Canon counts only H.264 streams, so Num is replaced with this
							// stream's position among the H.264 siblings.
							parameter.Num = GetH264StreamNumber(currentEntityCaps);

							ConvertAndAddToList(parameter, currentEntityCaps, paramValueList);

							// Remembering the value lets later calls that lack VBR send it again.
							m_currentVbrState[streamNumber] = varBitRateVal;
							vbrParamFound = true;
						}

						break;
				}
			}

			// The remembered value is sent again when this call carried no VBR parameter.
			if (!vbrParamFound && m_currentVbrState.ContainsKey(streamNumber))
			{
				var varBitRatePair = new ParamValuePair(ParameterType.EncoderVariableBitRate, GetH264StreamNumber(currentEntityCaps),
					m_currentVbrState[streamNumber]);
				ConvertAndAddToList(varBitRatePair, currentEntityCaps, paramValueList);
			}

			if (paramValueList.Any())
			{
				// Skipped entirely when no parameter survived conversion, so no HTTP traffic is
				// produced.
				yield return new SafeIterativeTask(() => SetupConfigIfDifferent(responseMsg, paramValueList));
			}
		}

		private int GetH264StreamNumber(EntityCaps streamCaps)
		{
			var h264Count = 0;

			// Counts H.264 siblings ordered by Number that come before this stream; with siblings
			// 1:h264, 2:mjpeg, 3:h264, stream 3 gets 1 and stream 1 gets 0.
			foreach (var item in streamCaps.ParentCaps.SubEntities.OrderBy(entity => entity.Number))
			{
				if (streamCaps.Guid == item.Guid)
					break;

				if (item.Params.CheckParameter(ParameterType.VideoInput_Stream_Codec, (string codec) => string.Compare("h264", codec, true) == 0))
				{
					h264Count++;
				}
			}

			return h264Count;
		}

		/// <summary>
		/// Reads the same parameters back, collects those whose unit value differs, and sends them
		/// in one Write request; parameters missing from the read reply are never written.
		/// </summary>
		IEnumerator<ITask> SetupConfigIfDifferent(ResponseMsg responseMsg, CanonMsgValuePairList paramList)
		{
			var paramListToUpdate = new CanonMsgValuePairList();
			var internalResponseMsg = new CanonHttpResponseMsg();
			yield return new SafeIterativeTask(() => SendReadRequest(responseMsg, internalResponseMsg,
				paramList, "Could not set settings on camera"));

			// A null list means the read produced no values, so nothing is written.
			if (internalResponseMsg.ParamValuePairList != null)
			{
				foreach (var paramValuePair in paramList)
				{
					var currentUnitValue = internalResponseMsg.ParamValuePairList.Find(paramValuePair.Param);
					if (currentUnitValue != null)
					{
						if (!paramValuePair.Value.Equals(currentUnitValue.Value))
						{
							paramListToUpdate.UpdateOrAdd(paramValuePair);
						}
					}
				}
			}

			if (paramListToUpdate.Any())
			{
				yield return new SafeIterativeTask(() => m_pageRetriever.SendRequestMsg(responseMsg, internalResponseMsg,
					(out RequestMsg msg) => msg = new CanonHttpRequestMsg(m_connectParams, CanonMsgAction.Write, paramListToUpdate)));
				if (!responseMsg.IsOk())
				{
					// The generic text is used only when the failure carries no detail of its own,
					// which keeps any message from the retriever.
					if (responseMsg.ResponseParams.StatusDetails.Length == 0)
						responseMsg.ResponseParams.StatusDetails = "Could not set settings on camera";
				}
			}
		}
		 
		/// <summary>
		/// responseMsg receives the request status and internalResponseMsg receives the values the
		/// unit returned.
		/// </summary>
		IEnumerator<ITask> SendReadRequest(
			ResponseMsg responseMsg,
			CanonHttpResponseMsg internalResponseMsg,
			CanonMsgValuePairList paramList,
			string errorMessage)
		{
			yield return new SafeIterativeTask(() => m_pageRetriever.SendRequestMsg(responseMsg, internalResponseMsg,
				(out RequestMsg msg) => msg = new CanonHttpRequestMsg(m_connectParams, CanonMsgAction.Read, paramList)));
			if (!responseMsg.IsOk())
			{
				if (responseMsg.ResponseParams.StatusDetails.Length == 0)
					responseMsg.ResponseParams.StatusDetails = errorMessage;
			}
		}

		private static void ConvertAndAddToList(ParamValuePair p, EntityCaps currentEntityCaps, CanonMsgValuePairList list)
		{
			// A null result means the parameter has no Canon form, so it is dropped instead of
			// being added as an empty entry.
			CanonMsgParamValuePair msg = CanonParamsConverter.Instance.ConvertPair(p, currentEntityCaps, list);
			if (msg != null)
			{
				list.Add(msg);
			}
		}
	}
}
