/*
 * Base for Basler requests. It holds the pair list and turns the subclass's Serialize output into
 * the query of a URI built from Schema, the unit's IPv4 address, Port and RequestPath.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    abstract class BaslerRequestMsg : RequestMsg
    {
        protected BaslerMsgValuePairList m_ValuePairList;
        public BaslerMsgValuePairList ValuePairList
        {
            get
            {
                return m_ValuePairList;
            }
            set
            {
                m_ValuePairList = value;
            }
        }

        /// <summary>
        /// The URI is rebuilt on each read, so Serialize runs again every time.
        /// </summary>
        public override Uri Uri { get { return BuildRequestUri(); } }
        private Uri BuildRequestUri()
        {
            // The '?' prefix marks the extra value as the query; UriBuilder rejects an extra value
            // that starts with neither '?' nor '#'.
            UriBuilder uriBuilder = new UriBuilder(Schema, m_connectParams.IPv4, Port,
                                                    RequestPath, '?' + this.Serialize());
            return uriBuilder.Uri;
        }

        public abstract string Serialize();
        public abstract string RequestPath { get; }
    }
}
