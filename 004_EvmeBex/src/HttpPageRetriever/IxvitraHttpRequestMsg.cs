/*
 * Describes one Ixvitra HTTP request: the connection settings, the action and an optional
 * parameter list. The URI is built from these on each read.
 */
using System;
using UnitDriverCommon;
using UnitDriverBase;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraHttpRequestMsg : RequestMsg
    {
        public IxvitraMsgValuePairList ParamValueList
        {
            get { return m_ParamValueList; }
            set { m_ParamValueList = value; }
        }
        protected IxvitraMsgValuePairList m_ParamValueList;
        protected IxvitraMsgAction m_requestAction;

        public IxvitraHttpRequestMsg(ConnectParams connectParams, IxvitraMsgAction requestAction, IxvitraMsgValuePairList paramValueList = null)
        {
            m_ParamValueList = paramValueList;
            m_connectParams = connectParams;
            m_requestAction = requestAction;
        }

        public IxvitraMsgAction Action
        {
            get { return m_requestAction; }
        }

        /// <summary>
        /// Built again on every access, so changes to the connection settings show up in later
        /// reads.
        /// </summary>
        public override Uri Uri
        {
            get { return BuildRequestUri(); }
        }

        private Uri BuildRequestUri()
        {
            // The host and port come from the connection settings, the path is the root, and the
            // query comes from Serialize.
            var uriBuilder = new UriBuilder(
                Schema,
                m_connectParams.IPv4,
                (int)m_connectParams.ControlPort,
                IxvitraMsgHelpers.Path,
                Serialize());

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Returns an empty string here, so the query stays empty unless a subclass overrides this.
        /// </summary>
        public virtual string Serialize()
        {
            return "";
        }
    }
}
