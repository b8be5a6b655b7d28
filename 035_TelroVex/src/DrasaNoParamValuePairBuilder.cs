/*
 * Gives the generic pair, list and builder types from the base library their DrasaNo parameter
 * enum. The pair's text form is built from the converter's registered string.
 */
using System;
using UnitDriverBase;

namespace TelroVex
{
	public class DrasaNoParamValuePairBuilder : ParamValuePairBuilder<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>
	{
	}

 	public class DrasaNoMsgParamValuePair : MsgParamValuePair<EDrasaNoRtspMsgParam>
	{
		protected override string GetParamString()
		{
			// The converter's unformatted string for this parameter is used as a format string,
			// filled with FormatItemValues.
			return String.Format(DrasaNoParamsConverter.Instance.GetUnformattedParameterString(m_Param),FormatItemValues);
		}
	}
	
	public class DrasaNoMsgParamValuePairList : MsgParamValuePairList<EDrasaNoRtspMsgParam,DrasaNoMsgParamValuePair>
	{
		public DrasaNoMsgParamValuePairList()
		{
		}
	}
}
