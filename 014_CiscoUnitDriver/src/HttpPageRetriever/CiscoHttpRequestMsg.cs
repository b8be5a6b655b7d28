/*
 * Request message whose URI is rebuilt from the device address, control port, request type and
 * current parameter list every time Uri is read, so pairs added after construction still reach the
 * query string.
 */
namespace CiscoUnitDriver.HttpPageRetriever
{
    using System;

    using UnitDriverBase;

    using UnitDriverCommon;

    public class CiscoHttpRequestMsg : RequestMsg
    {
        public CiscoHttpRequestMsg(
            ConnectParams connectParams,
            CiscoRequestType type)
        {
            m_connectParams = connectParams;
            m_type = type;

            this.ParamValuePairList = new CiscoMsgParamValuePairList();
        }

        private CiscoRequestType m_type;

        public CiscoMsgParamValuePairList ParamValuePairList
        {
            get;
            set;
        }

        public override Uri Uri
        {
            get
            {
                return this.BuildRequestUri();
            }
        }

        /// <summary>
        /// Joins each pair's serialized text with "&amp;" and no trailing separator: two pairs give
        /// "a&amp;b", one pair "a", an empty list an empty string.
        /// </summary>
        private string Serialize()
        {
            var paramCount = this.ParamValuePairList.Count;
            string srlMsg = string.Empty;

            foreach (CiscoMsgParamValuePair pair in this.ParamValuePairList)
            {
                srlMsg += pair.Serialize();

                if (this.ParamValuePairList.IndexOf(pair) != paramCount - 1)
                {
                    srlMsg += "&";
                }
            }

            return srlMsg;
        }

        private Uri BuildRequestUri()
        {
            string sParamObject;

            // UriBuilder's extra value must begin with '?' or '#', hence the prefix; with no pairs
            // the query is a bare "?".
            string srlMsg = $"?{this.Serialize()}";

            switch (m_type)
            {
                case CiscoRequestType.DeviceBasicInfo:
                    sParamObject = "DeviceBasicInfo.xml";
                    break;
                case CiscoRequestType.System:
                    sParamObject = "System.xml";
                    break;
                // Any request type without a case here yields an empty path, so the request goes
                // to the server root.
                default:
                    sParamObject = string.Empty;
                    break;

            }

            // The port value from ConnectParams is cast to int for UriBuilder.
            var uriBuilder = new UriBuilder(
                Schema,
                m_connectParams.IPv4,
                (int)m_connectParams.ControlPort,
                sParamObject,
                srlMsg);

            return uriBuilder.Uri;
        }
    }
}
