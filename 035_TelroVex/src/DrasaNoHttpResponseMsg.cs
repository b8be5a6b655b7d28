/*
 * Response message that carries, in a list created empty, the parameter/value pairs filled in
 * while the reply page is parsed.
 */
using UnitDriverBase;

namespace TelroVex
{
	internal class DrasaNoHttpResponseMsg : HttpResponseMsg
	{
		private DrasaNoMsgParamValuePairList m_ParamValuePairList;
		
		public DrasaNoHttpResponseMsg()
		{
			m_ParamValuePairList = new DrasaNoMsgParamValuePairList();
		}
		
		public DrasaNoMsgParamValuePairList ParamValuePairList
		{
			get
			{
				return m_ParamValuePairList;
			}
			set
			{
				m_ParamValuePairList = value;
			}
		}
	}
}
