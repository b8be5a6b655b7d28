/*
 * Response object for the JVC unit that carries the parameter/value pairs parsed from a reply. The
 * list starts empty on construction and can be replaced through the setter.
 */
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace JVCUnitDriver
{
	class JVCHttpResponseMsg : HttpResponseMsg
	{
        #region members

        private JVCMsgParamValuePairList m_ParamValuePairList;

        #endregion

        //
		// Constructor
		//
		public JVCHttpResponseMsg()
		{
            m_ParamValuePairList = new JVCMsgParamValuePairList();
        }

        //
        //	Property
        //
        public JVCMsgParamValuePairList ParamValuePairList
        {
            get { return m_ParamValuePairList; }
            set { m_ParamValuePairList = value; }
        }
    }
}
