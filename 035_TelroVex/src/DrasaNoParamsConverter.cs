/*
 * Maps external parameter types to DrasaNo stream parameters and converts their values. A single
 * shared instance is created and filled in the static constructor. Init registers each enum value
 * with a ParameterType, its device name and a conversion method. Entries with a null converter are
 * names only. The converters read the requested value, sometimes with capability data from parent
 * entities, and build a DrasaNo pair for the matching enum.
 */
using System;
using System.Globalization;
using UnitDriverBase;
using UnitDriverCommon;

namespace TelroVex
{
	public sealed class DrasaNoParamsConverter : 
		ParamsConverter<EDrasaNoRtspMsgParam, DrasaNoMsgParamValuePair, DrasaNoMsgParamValuePairList>
	{
		public static readonly DrasaNoParamsConverter Instance;

		static DrasaNoParamsConverter()
		{
			// Init runs before any other code can read Instance, so the table is complete the
			// first time the converter is used.
			Instance = new DrasaNoParamsConverter();
			Instance.Init();
		}

		protected override void Init()
		{
			Add(ParameterType.NONE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_unknown,
				"",
				null);
			Add(ParameterType.NONE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_multicast,
				"multicast",
				null);
			Add(ParameterType.MULTICAST_ADDR,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_mcast_addr,
				"mcast_addr",
				ConvertAsIs);
			Add(ParameterType.MULTICAST_PORT,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_mcast_port,
				"mcast_port",
				ConvertAsIs);
			Add(ParameterType.NONE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_cam,
				"cam",
				null);
			Add(ParameterType.RESOLUTION,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_imgsize,
				"imgsize",
				ConvertAsIs);
			Add(ParameterType.FRAMERATE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_framerate,
				"framerate",
				ConvertFrameRate);
			Add(ParameterType.NONE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_rcmode,
				"rcmode",
				null);
			Add(ParameterType.BITRATE,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_const_bitrate,
				"const_bitrate",
				ConvertBitRate);
			Add(ParameterType.GOP,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_ngop,
				"ngop",
				ConvertAsIs);
			Add(ParameterType.QUALITY,
				EDrasaNoRtspMsgParam.E_DrasaNo_RtspMsg_q,
				"q",
				ConvertQuality);
		}
		
		DrasaNoMsgParamValuePair ConvertAsIs(ParamValuePair extPair, EntityCaps caps, DrasaNoMsgParamValuePairList mangoList)
		{
			// Keeps the external value unchanged and swaps only the parameter enum.
			return ParamValuePairBuilder<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>.Build(
						ConvertParam(extPair.ParamEnum),
						extPair.Value);
		}
		
		DrasaNoMsgParamValuePair ConvertFrameRate(ParamValuePair extPair, EntityCaps caps, DrasaNoMsgParamValuePairList mangoList)
		{
			// 30 is the default when the media mode is neither "ntsc" nor "pal".
			int resultFps = 30;
			// Reads MediaMode from the parent capabilities. The base rate depends on the video
			// standard.
			switch(caps.ParentCaps.Params.GetPairOfType(ParameterType.MediaMode).Value) {
				case "ntsc":
					resultFps = 30;
					break;
				case "pal":
					resultFps = 25;
					break;
			}
			// The device value is base fps divided by the requested rate, so it acts as a divisor.
			// PAL with "5" gives 25/5 = 5. NTSC with "12.5" gives 2.4, which rounds to 2.
			int resultValue = (int)Math.Round(resultFps / Double.Parse(extPair.Value, CultureInfo.InvariantCulture));
			return ParamValuePairBuilder<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>.Build(
						ConvertParam(extPair.ParamEnum),
						resultValue);
		}
		
		DrasaNoMsgParamValuePair ConvertBitRate(ParamValuePair extPair, EntityCaps caps, DrasaNoMsgParamValuePairList mangoList)
		{
			// Appends three zeros as text, so "512" becomes "512000" without being parsed.
			string resultValue = extPair.Value + "000";
			return ParamValuePairBuilder<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>.Build(
						ConvertParam(extPair.ParamEnum),
						resultValue);
		}
		
		DrasaNoMsgParamValuePair ConvertQuality(ParamValuePair extPair, EntityCaps caps, DrasaNoMsgParamValuePairList mangoList)
		{
			string resultQual = String.Empty;
			// The model is read from the grandparent's internal parameters. The Contains check
			// comes first, so the indexer is not reached when the model entry is absent.
			if (caps.ParentCaps.ParentCaps.InternalParams.Contains(ParameterType.DEVICE_MODEL) &&
				caps.ParentCaps.ParentCaps.InternalParams[ParameterType.DEVICE_MODEL].Value == "Condor") {
				// For Condor, "100" maps to 90. The general path maps "100" to 99.
				resultQual = DrasaNoMsgHelpers.ConvertQuality(extPair.Value, DrasaNoMsgHelpers.internal_param_min_quality, DrasaNoMsgHelpers.internal_param_condor_max_quality);
			} else {
				resultQual = DrasaNoMsgHelpers.ConvertQuality(extPair.Value, DrasaNoMsgHelpers.internal_param_min_quality, DrasaNoMsgHelpers.internal_param_max_quality);
			}
			
			return ParamValuePairBuilder<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>.Build(
						ConvertParam(extPair.ParamEnum),
						resultQual);
		}
	}
}
